/// <summary>
/// Pairs a piece of text with an integer weight.
/// </summary>
public class Word
{
    public string text; // 文字内容
    public int weight; // 文字权重
    public Word(string text, int weight) { this.text = text; this.weight = weight; }
}
