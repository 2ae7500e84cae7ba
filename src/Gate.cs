/*
 * Holds a scene entrance's own id and the scene and entrance it leads to, and saves and loads
 * these three values as binary.
 */
using UnityEngine;
using System.IO;
//////////////////////////////////////////////////
//场景出入口
//////////////////////////////////////////////////

public class Gate : Part {
    public int gateID;//可能一个场景有多个入口，用来标记是不同的入口。玩家或者NPC到达不同的入口时槽出现的位置可以不一样的

    public string targetScene;
    public int targetGateID;//目标出口的在目标场景的位置(玩家或者NPC是从这个位置出来的)

    public Gate()
    {
        m_type = Type.GATE;
        
        partId = -10;
    }

	void Start () {
	}

	void Update () {
	}
    
	#region override
    /// <summary>
    /// Reads the values in the same order _onSave writes them (own id, target scene string, target
    /// id), so changing one method without the other corrupts loading.
    /// </summary>
    override protected void _onLoad(BinaryReader reader)
    {
        gateID = reader.ReadInt32();

        targetScene = reader.ReadString();
        targetGateID = reader.ReadInt32();
        
    }

    override protected void _onSave(BinaryWriter writer)
    {
        writer.Write(gateID);

        writer.Write(targetScene);
        writer.Write(targetGateID);
        
    }
	#endregion
}
