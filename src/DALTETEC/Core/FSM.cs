using System.Collections.Generic;

namespace DALTETEC.Core
{
    /// <summary>
    /// Finite state machines whose states are enter, exec and exit handlers called with the
    /// master time.
    /// </summary>
    public static class FSM
    {
        public class Object<TSelf, TState> where TSelf : Object<TSelf, TState>
        {
            public delegate void Function(TSelf self, float time);

            protected class Handlers
            {
                public Function enter;
                public Function exec;
                public Function exit;
            }

            protected Dictionary<TState, Handlers> states = new Dictionary<TState, Handlers>();
            protected TState state;
            protected bool hasState;

            public void AddState(TState newState, Function enter, Function exec, Function exit)
            {
                states[newState] = new Handlers { enter = enter, exec = exec, exit = exit };
            }

            /// <summary>
            /// Setting a state runs the old state's exit, then the new state's enter, also when the
            /// new state is the same as the old one. A state with no handlers does nothing.
            /// </summary>
            public TState State
            {
                get { return state; }
                set
                {
                    if (hasState)
                        Run(state, h => h.exit);
                    state = value;
                    hasState = true;
                    Run(state, h => h.enter);
                }
            }

            /// <summary>Runs the current state's exec.</summary>
            public void Update()
            {
                if (hasState)
                    Run(state, h => h.exec);
            }

            void Run(TState target, System.Func<Handlers, Function> pick)
            {
                Handlers handlers;
                if (states.TryGetValue(target, out handlers) && pick(handlers) != null)
                    pick(handlers)((TSelf)this, TimeManager.Instance.MasterSource.TotalTime);
            }
        }
    }

    public class FSMObject : FSM.Object<FSMObject, int>
    {
    }
}
