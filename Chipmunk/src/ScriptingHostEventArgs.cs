/*
 * Carries the outcome of a script run in one of three states: Empty, OK with the values the script
 * returned, or Error with the exception it raised. The constructor used fixes the state. The two
 * text forms differ only for OK results: ToString lists the values one per line under a header,
 * while Print joins them with tabs on one line. For Error, both give a header and the exception's
 * messages, and for Empty both return Unknown.
 */
using System;
using System.Collections;
using System.Text;
using Chipmunk.Common;
using NLua.Exceptions;

namespace Chipmunk
{
    class ScriptingHostEventArgs : EventArgs
    {
        private ScriptingHostEventArgs()
        {
            result = ScriptingHostResult.Empty;
        }
        
        internal ScriptingHostEventArgs(object[] retObj)
        {
            result = ScriptingHostResult.OK;
            this.retObj = retObj;
        }

        internal ScriptingHostEventArgs(Exception error)
        {
            result = ScriptingHostResult.Error;
            this.error = error;
        }

        public override string ToString()
        {
            return ToStringAll(false);
        }

        public string Print()
        {
            return ToStringAll(true);
        }


        public static ScriptingHostEventArgs Empty
        {
            // Each read builds a new instance, so callers never share or alter a common empty
            // object.
            get { return new ScriptingHostEventArgs(); } 
        }

        internal object[] ReturnValues
        {
            get 
            {
                // A null array is replaced by an empty one on first read, so readers never see
                // null.
                if (retObj == null)
                {
                    retObj = new object[] {};
                }

                return retObj; 
            }

            set { retObj = value; }
        }

        internal Exception Error
        {
            get { return error; }
            set { error = value; }
        }

        internal ScriptingHostResult ScriptingHostResult
        {
            get { return result; }
            set { result = value; }
        }

        private string ToStringAll(bool print)
        {
            StringBuilder sb = new StringBuilder();

            switch (ScriptingHostResult)
            {
                case ScriptingHostResult.Error:

                    // Lua errors get a fixed header; any other exception is headed by its type
                    // name.
                    if (Error is LuaException)
                    {
                        sb.AppendLine("Lua Error:");
                    }
                    else
                    {
                        sb.AppendLine(Error.GetType().ToString());
                    }

                    ToStringError(sb);
                    break;

                case ScriptingHostResult.OK:

                    if (print)
                    {
                        ToStringPrint(sb);
                    }
                    else
                    {
                        ToStringResults(sb);
                    }

                    break;

                default:
                    return "Unknown";
            }

            return sb.ToString();
        }

        private void ToStringError(StringBuilder sb)
        {
            Utilities.PrintInnerExceptionMessages(sb, Error, Environment.NewLine);
            sb.AppendLine();
        }

        private void ToStringResults(StringBuilder sb)
        {
            if (ReturnValues.GetLength(0) > 0)
            {
                sb.AppendLine("Returned Values:");

                foreach (object o in ReturnValues)
                {
                    if (o is bool)
                    {
                        // For example, returned values true, null and 3 produce the lines true,
                        // nil and 3 under Returned Values. bool.ToString gives True, so it is
                        // lowered, and null is spelled nil as in Lua.
                        sb.AppendLine(o.ToString().ToLower());  // is only in lower case.
                    }
                    else if (o == null)
                    {
                        sb.AppendLine("nil");
                    }
                    else
                    {
                        sb.AppendLine(o.ToString());
                    }
                }
            }
        }

        private void ToStringPrint(StringBuilder sb)
        {
            if (result == ScriptingHostResult.OK && ReturnValues.GetLength(0) > 0)
            {
                IEnumerator enumerator = ReturnValues.GetEnumerator();
                // The first value is written without a tab, so tabs fall only between values. For
                // true, null and 3, Print yields True, an empty field and 3 separated by tabs,
                // because null formats as empty text.
                enumerator.MoveNext();

                sb.Append(enumerator.Current);

                while (enumerator.MoveNext())
                {
                    sb.AppendFormat("\t{0}", enumerator.Current);
                }

                sb.AppendLine();
            }
        }

        private Exception error;
        private ScriptingHostResult result;
        private object[] retObj;
    }
}
