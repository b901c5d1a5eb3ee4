// Stand-in for ElRaccoone.Promises: a promise settled once by its executor; handlers run in the order they were added.
using System;
using System.Collections.Generic;

namespace ElRaccoone.Promises
{
    public class Promise<T>
    {
        enum State { Pending, Resolved, Rejected }

        State state = State.Pending;
        T value;
        Exception error;
        readonly List<Action> handlers = new List<Action>();

        // The executor runs at once; an exception it throws rejects the promise.
        public Promise(Action<Action<T>, Action<Exception>> executor)
        {
            try
            {
                executor(Resolve, Reject);
            }
            catch (Exception e)
            {
                Reject(e);
            }
        }

        void Resolve(T result)
        {
            if (state != State.Pending)
                return;
            value = result;
            state = State.Resolved;
            RunHandlers();
        }

        void Reject(Exception e)
        {
            if (state != State.Pending)
                return;
            error = e;
            state = State.Rejected;
            RunHandlers();
        }

        void RunHandlers()
        {
            Action[] now = handlers.ToArray();
            handlers.Clear();
            foreach (Action h in now)
                Run(h);
        }

        // A throwing handler is logged like Unity's console (and kept in Engine.Errors) and the others still run.
        static void Run(Action h)
        {
            try
            {
                h();
            }
            catch (Exception e)
            {
                UnityEngine.Engine.Report(e);
            }
        }

        Promise<T> On(Action h)
        {
            if (state == State.Pending)
                handlers.Add(h);
            else
                Run(h);
            return this;
        }

        public Promise<T> Then(Action<T> onResolved)
        {
            return On(() => { if (state == State.Resolved) onResolved(value); });
        }

        public Promise<T> Then(Action onResolved)
        {
            return On(() => { if (state == State.Resolved) onResolved(); });
        }

        public Promise<T> Catch(Action<Exception> onRejected)
        {
            return On(() => { if (state == State.Rejected) onRejected(error); });
        }

        public Promise<T> Finally(Action onSettled)
        {
            return On(onSettled);
        }
    }
}
