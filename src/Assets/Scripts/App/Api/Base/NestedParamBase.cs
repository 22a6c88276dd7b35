/*
 * Element base for array fields in request parameters; supplies each element's auth-token text.
 */
using System;

namespace App.Api.Base
{
    [Serializable]
    public abstract class NestedParamBase
    {
        protected NestedParamBase()
        {
        }

        public abstract string FiledToString { get; }
    }
}
