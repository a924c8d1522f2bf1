/*
 * Joins the message and hint with a newline; a null hint leaves just the message.
 */
using System;

namespace UnityBase.ECS
{
    public class EntitasException : Exception
    {
        public EntitasException(string message, string hint) : base(hint != null ? message + "\n" + hint : message)
        {
        }
    }
}
