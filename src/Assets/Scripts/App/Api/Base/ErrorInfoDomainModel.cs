/*
 * Server error body; ShowApiError displays its message in preference to the generic text.
 */
using System;

namespace App.Api.Base
{
    [Serializable]
    public sealed class ErrorInfoDomainModel
    {
        public string message;
        public string code;

        public ErrorInfoDomainModel()
        {
        }
    }
}
