/*
 * Switches between state objects when events arrive: each GameState holds transitions, and each
 * transition listens on its own event system for a set of required event types. When every
 * requirement of a transition has been met since the state was last enabled, the state's object is
 * deactivated and the transition's target activated. Deactivation runs OnDisable and so
 * StopListening, while activation makes the target reset and listen through ListeningComponent.
 */
using UnityEngine;
using NEventSystem;
using NListeningComponent;
using System.Collections.Generic;
using System;

namespace NGameState
{
    public class GameState : ListeningComponent
    {
        protected override void Listen()
        {
            for (int i = 0; i < transitions.Count; i++)
            {
                // Clearing before listening keeps requirements met during an earlier visit to this
                // state from counting now.
                transitions[i].Reset();
                transitions[i].Listen(OnTransition);
            }
        }

        protected override void StopListening()
        {
            for (int i = 0; i < transitions.Count; i++)
            {
                transitions[i].StopListening();
            }
        }

        private void OnTransition(StateTransition transition)
        {
            // Once the object is inactive, further completed transitions are ignored, so only the
            // first to finish switches state.
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);

                transition.TriggeredState.gameObject.SetActive(true);
            }
        }

        [SerializeField]
        private List<StateTransition> transitions;
    }

    [Serializable]
    class StateTransition
    {
        public delegate void StateTransitionHandler(StateTransition stateTransition);

        public StateTransition()
        {
            requirements = new List<EEventType>();
            requirementStates = new List<bool>();
        }

        public List<EEventType> Requirements
        {
            get { return requirements; }
        }

        public GameState TriggeredState
        {
            get { return triggeredState; }
        }

        void FulfillRequirement(int i)
        {
            while (requirementStates.Count <= i)
            {
                requirementStates.Add(false);
            }

            requirementStates[i] = true;
        }

        void UnfulfillRequirement(int i)
        {
            while (requirementStates.Count <= i)
            {
                requirementStates.Add(false);
            }

            requirementStates[i] = false;
        }

        void OnRequirementMet(object sender, EventMessage message)
        {
            bool allRequirementsMet = true;

            // Marks every requirement equal to the event type, so a type listed twice is met by
            // one event. Example: with requirements [A, B], A gives states [true] and fails at
            // index 1, which has no entry; B then gives [true, true] and the transition fires.
            for (int i = 0; i < requirements.Count; i++)
            {
                if ((int)requirements[i] == message.EventType)
                {
                    FulfillRequirement(i);
                }

                if (requirementStates.Count <= i || !requirementStates[i])
                {
                    allRequirementsMet = false;
                }
            }

            if (allRequirementsMet)
            {
                OnTransition.Invoke(this);
            }
        }

        public void Reset()
        {
            // Only existing entries are cleared; the list is never shortened.
            for (int i = 0; i < requirementStates.Count; i++)
            {
                UnfulfillRequirement(i);
            }
        }

        public void Listen(StateTransitionHandler OnTransition)
        {
            this.OnTransition = OnTransition;
            // The handler is stored even without an event system, but with none no requirement is
            // ever met.
            if (!eventSystem)
            {
                return;
            }

            for (int i = 0; i < requirements.Count; i++)
            {
                eventSystem.Listen((int)requirements[i], OnRequirementMet, false);
            }
        }

        public void StopListening()
        {
            if (!eventSystem)
            {
                return;
            }

            for (int i = 0; i < requirements.Count; i++)
            {
                eventSystem.StopListening((int)requirements[i], OnRequirementMet);
            }
        }

        [SerializeField]
        private List<EEventType> requirements;
        [SerializeField]
        private GameState triggeredState;
        [SerializeField]
        private EventSystem eventSystem;

        private List<bool> requirementStates;

        private StateTransitionHandler OnTransition;
    }
}
