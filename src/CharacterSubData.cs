/*
 * Serializable ids of a character's home, school and company, plus scene ids and item formula
 * names.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class CharacterSubData
{
    public int homeId;
    public int schoolId;
    public int companyId;
    public List<int> sceneList = new List<int>();
    public List<string> itemFormulaList = new List<string>();
    
}
