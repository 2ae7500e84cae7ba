using System.Collections.Generic;

namespace GameLogic
{
	/// <summary>
	/// Anything a rule can point at: it hangs itself in the logic tree as a node, and rules find its
	/// conditions and functions there by name.
	/// </summary>
	public interface ILogicObject
	{
		string titleName { get; }
		Dictionary<string, ConditionData> conditionDict { get; }
		Dictionary<string, FunctionData> functionDict { get; }
		IndexNode<ILogicObject> createIndexNode();
	}
}
