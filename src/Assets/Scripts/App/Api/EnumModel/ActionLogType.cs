namespace App.Api.EnumModel
{
    /// <summary>
    /// 行動ログ(action_log API)で送る行動の種類. 値の名前がaction_keyになる.
    /// </summary>
    public enum ActionLogType
    {
    }
}
