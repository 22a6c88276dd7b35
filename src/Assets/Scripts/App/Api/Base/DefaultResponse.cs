/*
 * Response with only the base fields; ApiClient never parses a success body into it.
 */
namespace App.Api.Base
{
    public sealed class DefaultResponse : ResponseBase
    {
        public DefaultResponse()
        {
        }
    }
}
