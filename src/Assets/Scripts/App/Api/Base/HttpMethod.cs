/*
 * Lists the four HTTP verbs, and each member's StringValue attribute carries the uppercase verb
 * text.
 */
namespace App.Api.Base
{
    /// <summary>
    /// HTTPメソッド（StringValue はメソッド名）.
    /// </summary>
    public enum HttpMethod
    {
        [StringValue("GET")]
        Get,
        [StringValue("POST")]
        Post,
        [StringValue("PUT")]
        Put,
        [StringValue("DELETE")]
        Delete,
    }
}
