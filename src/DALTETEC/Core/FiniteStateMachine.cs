using UnityEngine;

namespace DALTETEC.Core
{
    /// <summary>
    /// A state machine on a GameObject. The states named in stateNames (state i is stateNames[i])
    /// send "On" + name + "Enter", "Exec" and "Exit" with the time to their own GameObject;
    /// subclasses add their own states to fsmObject.
    /// </summary>
    public class FiniteStateMachine : MonoBehaviour
    {
        public int startState;
        public string[] stateNames = new string[0];

        protected FSMObject fsmObject = new FSMObject();

        public int State
        {
            get { return fsmObject.State; }
            set { fsmObject.State = value; }
        }

        void Start()
        {
            for (int i = 0; i < stateNames.Length; ++i)
            {
                string stateName = stateNames[i];
                fsmObject.AddState(i,
                    (FSMObject self, float time) => gameObject.SendMessage("On" + stateName + "Enter", time),
                    (FSMObject self, float time) => gameObject.SendMessage("On" + stateName + "Exec", time),
                    (FSMObject self, float time) => gameObject.SendMessage("On" + stateName + "Exit", time));
            }
            State = startState;
        }

        void Update()
        {
            fsmObject.Update();
        }
    }
}
