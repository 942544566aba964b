using System;
using System.Collections.Generic;

namespace ZALib
{
    /// <summary>
    /// State of a result. iemtlib sets some states under its own names (S, SRC_SUCCESS, ST_DONE, ...)
    /// that the migration program reads under others (Success, Created, ...): names that mean the
    /// same thing share one value.
    /// </summary>
    public enum StateResultConst
    {
        None = 0,
        ST_INFO = None,
        Success = 1,
        S = Success,
        SRC_SUCCESS = Success,
        Created = 2,
        ST_DONE = Created,
        Warning = 3,
        Failure = 4,
        ST_ERROR = Failure,
        SRC_ERROR_EXEC = Failure,
        NotFound = 5,
        F = NotFound,
        ExportNotFinished = 6,
        NotExist = 7,
        SRC_NOT_FOUND = NotExist,
        Notice = 8,
        Info = 9,
        ST_FOUND = Info,
        SkipThis = 10,
        NOCHANGE = SkipThis,
        FoundHere = 11,
        SRC_EXIST = FoundHere,
        SRC_ERROR_NOT_SEND = 12,
        CompareFailed = 13
    }

    /// <summary>
    /// Result of a library call: its state and message, an optional payload with its type, and the
    /// results of the steps under it.
    /// </summary>
    public class StateResultObject
    {
        public StateResultConst State;
        public string Message;
        public object Result;
        public Type TypeResult;
        public string ItemDescription;
        public List<StateResultObject> ChildSRO = new List<StateResultObject>();

        public StateResultObject(StateResultConst state, string message, object result = null, string itemDescription = "")
        {
            State = state;
            Message = message;
            Result = result;
            TypeResult = result == null ? null : result.GetType();
            ItemDescription = itemDescription;
        }
    }
}

namespace ZASource
{
    public static class StateResultConstEx
    {
        /// <summary>
        /// No StateResultConst name has this value: an item that holds it has no result yet.
        /// </summary>
        public const int NO_RESULT = -1;
    }
}
