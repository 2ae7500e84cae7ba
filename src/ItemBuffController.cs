/// <summary>
/// Buffs given by the features of the items the player carries. Each carrying item adds one
/// stack and removing the item takes that stack off; the buff goes when its last stack does.
/// These buffs never time out on their own.
/// </summary>
public class ItemBuffController : BuffController
{
    public ItemBuffController(Player character)
        : base(character)
    {
    }

    /// <summary>
    /// Returns false when the buff id has no data.
    /// </summary>
    public bool addBuff(string buffId)
    {
        Buff buff = findBuff(buffId);
        if (buff != null)
        {
            buff.add(1);
            return true;
        }
        BuffData data = BuffFactory.instance.getBuffData(buffId);
        if (data == null)
            return false;
        // The new Buff registers itself with this controller.
        new Buff(m_character, data, this, 1, false, false);
        return true;
    }

    public void removeBuff(string buffId)
    {
        Buff buff = findBuff(buffId);
        if (buff != null)
            _removeBuff(buff, 1);
    }
}
