/*
 * Supplies an Npc as the character that the ActionController base class acts upon.
 */
using GameLogic;

public class NpcActionController : ActionController
{
    private Npc m_character;

    public NpcActionController(Npc character)
    {
        m_character = character;
    }

    protected override Character character
    {
        get { return m_character; }
    }
}
