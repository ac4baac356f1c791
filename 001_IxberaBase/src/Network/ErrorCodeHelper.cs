/*
 * Turns an ErrorCode into a readable sentence for logs or display, and falls back to a generic
 * text for any value not listed, including numbers cast from the wire.
 */
using System;

namespace Ixbera.Base.Network
{
    public static class ErrorCodeHelper
    {
        #region Extension Methods

        public static String ToText(this ErrorCode code)
        {
            switch (code)
            {
                case ErrorCode.None:                    return "No errors have been detected.";
                case ErrorCode.AuthenticationFailed:    return "User authentication failed.";
                default:                                return "An unknown error has occurred.";
            }
        }

        #endregion
    }
}
