/// <summary>
/// Words a community nickname may not contain.
/// </summary>
public static class SensitiveWord
{
    public static string[] arr = new string[]
    {
        "管理员", "官方", "客服", "系统", "admin", "GM",
        "傻逼", "他妈的", "fuck", "shit",
    };
}
