using System.Collections.Generic;

namespace GameLogic
{
	/// <summary>
	/// What an action offered by goods, an item or a formula asks before and while it runs: its
	/// condition (with feature revisions), what happens when that fails, and its delay and end times
	/// in minutes.
	/// </summary>
	public interface IActionChecker
	{
		bool check( IEnumerable<ConditionSet> condRevise );
		bool unusableHardAct { get; }
		string unusableWord { get; }
		double actDelayTime { get; }
		double actEndTime { get; }
		bool endStopAct { get; }
	}
}
