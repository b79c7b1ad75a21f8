using Microsoft.Xna.Framework;
using System.Collections.ObjectModel;

namespace Valnebex.Xna.Toolkit.Utilities
{
    public class StateManager<T>
    {
        #region Fields

        /// <summary>
        /// A collection of service states from which to choose from.
        /// </summary>
        public class StateCollection : KeyedCollection<string, IState<T>>
        {
            protected override string GetKeyForItem(IState<T> item)
            {
                return item.Name;
            }
        }
        /// <summary>
        /// Placeholder state with an empty name that does nothing, so the manager never holds a
        /// null current state.
        /// </summary>
        private sealed class NullState : State<T>
        {
            public override string Name
            {
                get { return ""; }
            }
            public override void Update(GameTime gameTime, T that, object argument) { }
        }

        /// <summary>
        /// One shared instance across all managers of the same T.
        /// </summary>
        private static readonly NullState _nullState = new NullState();

        private StateCollection stateCollection = new StateCollection();
        /// <summary>
        /// Starting on the empty state means Update and Draw work before any state is chosen.
        /// </summary>
        private IState<T> currState = DefaultState;
        private IState<T> prevState = DefaultState;
        /// <summary>
        /// Null means no transition is pending.
        /// </summary>
        private IState<T> nextState = null;

        #endregion

        #region Properties

        /// <summary>
        /// The default state used to represent an empty state.
        /// </summary>
        public static IState<T> DefaultState 
        { 
            get { return _nullState; } 
        }

        /// <summary>
        /// The current executing service state.
        /// </summary>
        public IState<T> CurrentState
        {
            get { return this.currState; }
        }

        /// <summary>
        /// Last state that was executing before the current state.  Can be used to
        /// return from a state that was triggered as a result of an event.
        /// </summary>
        public IState<T> PreviousState
        {
            get { return this.prevState; }
        }

        /// <summary>
        /// Gets the state to execute after the current state has completed processing.
        /// </summary>
        public IState<T> NextState
        {
            get { return this.nextState; }
        }

        public StateCollection States
        {
            get { return this.stateCollection; }
        }

        #endregion

        #region Updating

        public virtual void HandleInput(GameTime gameTime, T that, object argument)
        {
            this.currState.HandleInput(gameTime, that, argument);
        }

        /// <summary>
        /// Iterates and executes the state of the state machine.
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime, T that, object argument)
        {
            // The current state updates first; a ChangeState call made during it takes effect at
            // the end of this same Update.
            this.currState.Update(gameTime, that, argument);

            // If a new state has been requested and it does not equal the current state
            if(nextState != null && currState != nextState)
            {
                // Leave runs before the references move, and Enter runs last, so each callback
                // sees the old and new state in place.
                currState.Leave(that);
                prevState = currState;
                currState = nextState;
                nextState = null;
                currState.Enter(that);
            }
        }

        public virtual void Draw(GameTime gameTime, T that, object argument)
        {
            currState.Draw(gameTime, that, argument);
        }

        /// <summary>
        /// This method sets the 'NextState' property to the state specified.  If using a state-machine approach to modeling game behavior, this
        /// method can be used create edges in the state diagram.
        /// </summary>
        /// <param name="nextState">The state to set as the next state.</param>
        public virtual void ChangeState(IState<T> nextState)
        {
            // Only recorded here; the switch happens on the next Update, and a later call before
            // then overwrites this one.
            this.nextState = nextState;
        }

        /// <summary>
        /// This method sets the 'NextState' property to the state specified by the string argument. This method makes it easier to
        /// save states for loading and restoring states.
        /// </summary>
        /// <param name="nextState">A unique string identifying the state.</param>
        public virtual void ChangeState(string nextState)
        {
            // The name must be registered in States, otherwise the keyed collection indexer
            // throws.
            ChangeState(this.States[nextState]);
        }

        #endregion
    }
}
