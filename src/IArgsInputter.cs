using System.Collections.Generic;

/// <summary>
/// One argument widget of the rule editor: configured with its label or options, it checks and
/// gives the typed value, a readable desc, and restores itself from saved arguments.
/// </summary>
public interface IArgsInputter
{
    bool check();
    string config { set; }
    string desc { get; }
    string value { get; }
    void restore(Queue<string> argsQueue);
}
