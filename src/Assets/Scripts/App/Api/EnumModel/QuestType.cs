/*
 * Quest kinds: normal_quest at zero and event_quest at one.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// クエストの種類.
    /// </summary>
    public enum QuestType
    {
        normal_quest,
        event_quest,
    }
}
