/*
 * Runs a stack of enum-keyed states whose callbacks are registered per action. ChangeState,
 * PushState and the pop methods only queue a command. The queue is drained at the start of Update,
 * FixedUpdate, LateUpdate or Clear, and then each active state gets that frame's action, bottom of
 * the stack first. Transitions fire OnEnter, OnExit, OnBackward and OnForward on the top state,
 * and ChangeState also sets State and raises StateChanged. Enum values become ints through
 * Convert.ToInt32, so two enum types sharing a value share a state.
 */
using System;
using System.Collections.Generic;

namespace GarraRel
{
	public class StateMachine
	{
		/// <summary>
		/// Pending commands are held in a Stack, so they run last-in first-out: PushState(A) then
		/// PopState() in one frame pops first and then pushes A.
		/// </summary>
		private Stack<CommandStruct> m_CommandStack;
		/// <summary>
		/// Active state ids, used as a stack whose last element is the top state.
		/// </summary>
		private List<int> mCurrentStates;
		private Dictionary<int, StateObject> m_StateMap;

		public event Action<int> StateChanged;

		public int State { get; set; }


		public StateMachine()
		{
			m_CommandStack     = new Stack<CommandStruct>();
			m_StateMap         = new Dictionary<int, StateObject>();
			mCurrentStates  = new List<int>();
		}

		public void Clear()
		{
			// Flushes pending commands and queues a pop-all, then runs it at once so every active
			// state gets OnExit before the registrations below are dropped.
			PopAllStates( true );
			InternalUpdateCommands();

			if( m_CommandStack != null ) {
				m_CommandStack.Clear();
			}

			if( mCurrentStates != null ) {
				mCurrentStates.Clear();
			}

			if( m_StateMap != null ) {
				m_StateMap.Clear();
			}
		}

		public void Register( Enum aState, EStateAction aAction, Action aCallback )
		{
			// Registering the same action twice for one state replaces the earlier callback.
			int index = Convert.ToInt32( aState );

			if( !m_StateMap.ContainsKey( index ) ) {
				InternalAddState( aState );
			}

			m_StateMap[index].SetAction( aAction, aCallback );
		}
		
		public int GetStateCount()
		{
			return m_StateMap.Count;
		}
		
		private bool InternalAddState( Enum aState )
		{
			int stateId = Convert.ToInt32( aState );
			if( !m_StateMap.ContainsKey( stateId ) ) {
				StateObject stateObject = new StateObject();
				m_StateMap.Add( stateId, stateObject );
				return true;
			}
			return false;
		}

		public bool IsAdded( Enum aState )
		{
			int stateId = Convert.ToInt32( aState );
			return m_StateMap.ContainsKey( stateId );
		}
		
		public void ChangeState( Enum aState, bool aFlushCommand = false )
		{
			// A state that was never registered is ignored without error, here and in
			// OverrideState and PushState.
			if( IsAdded( aState ) ) {
				if( aFlushCommand ) {
					m_CommandStack.Clear();
				}

				CommandStruct command = new CommandStruct();
				command.StateCommand    = EStateCommand.ChangeState;
				command.StateId         = Convert.ToInt32( aState );
				m_CommandStack.Push( command );
			}
		}

		public void OverrideState( Enum aState )
		{
			if( IsAdded( aState ) ) {
				// Pending commands are always flushed, so the override is the only command left.
				m_CommandStack.Clear();
				CommandStruct command = new CommandStruct();
				command.StateCommand = EStateCommand.Override;
				command.StateId      = Convert.ToInt32( aState );
				m_CommandStack.Push( command );
			}
		}

		public void PushState( Enum aState, bool aFlushCommand = false )
		{
			if( IsAdded( aState ) ) {
				if( aFlushCommand ) {
					m_CommandStack.Clear();
				}

				CommandStruct command = new CommandStruct();
				command.StateCommand    = EStateCommand.PushState;
				command.StateId         = Convert.ToInt32( aState );
				m_CommandStack.Push( command );
			}
		}

		public void PopState( bool aFlushCommand = false )
		{
			if( aFlushCommand ) {
				m_CommandStack.Clear();
			}
			CommandStruct command = new CommandStruct();
			command.StateCommand    = EStateCommand.PopState;
			command.StateId         = 0;
			m_CommandStack.Push( command );
		}

		public void PopStates( int aCount, bool aFlushCommand = false )
		{
			if( aFlushCommand ) {
				m_CommandStack.Clear();
			}
			CommandStruct command = new CommandStruct();
			command.StateCommand    = EStateCommand.PopState;
			command.StateId         = 0;
			// Each pop is a separate command; a count of zero or less queues nothing, and pops
			// beyond the stack depth do nothing when processed.
			for( int i = 0; i < aCount; i++ ) {
				m_CommandStack.Push( command );
			}
		}

		public void PopAllStates( bool aFlushCommand = false )
		{
			if( aFlushCommand ) {
				m_CommandStack.Clear();
			}

			CommandStruct command = new CommandStruct();
			command.StateCommand    = EStateCommand.PopAllState;
			command.StateId         = 0;
			m_CommandStack.Push( command );
		}

		public void Update()
		{
			InternalUpdateCommands();
			InvokeCurrentStates( EStateAction.Update );
		}

		public void FixedUpdate()
		{
			InternalUpdateCommands();
			InvokeCurrentStates( EStateAction.FixedUpdate );
		}

		public void LateUpdate()
		{
			InternalUpdateCommands();
			InvokeCurrentStates( EStateAction.LateUpdate );
		}

		private void InternalUpdateCommands()
		{
			while( m_CommandStack.Count > 0 ) {
				CommandStruct command = m_CommandStack.Pop();
				switch( command.StateCommand ) {
					case EStateCommand.PushState:
						InternalPushState( command.StateId );
						break;

					case EStateCommand.PopState:
						InternalPopState();
						break;

					case EStateCommand.PopAllState:
						// Pops one by one so every state gets OnExit and the one below it gets
						// OnForward.
						while( mCurrentStates.Count > 0 ) {
							InternalPopState();
						}
						break;

					case EStateCommand.ChangeState:
						InternalChangeState( command );
						break;

					case EStateCommand.Override:
						InternalOverride( command );
						break;
				}
			}
		}

		private void InternalPopState()
		{
			if( mCurrentStates.Count > 0 ) {
				InvokeTopStateAction( EStateAction.OnExit );
				// Checked again because the OnExit callback may have emptied the list, as Clear
				// does.
				if( mCurrentStates.Count > 0 ) {
					mCurrentStates.RemoveAt( mCurrentStates.Count - 1 );
				}

				InvokeTopStateAction( EStateAction.OnForward );
			}
		}

		private void InternalPushState( int aId )
		{
			// The state being covered gets OnBackward before the new one gets OnEnter.
			InvokeTopStateAction( EStateAction.OnBackward );
			mCurrentStates.Add( aId );
			InvokeTopStateAction( EStateAction.OnEnter );
		}

		private void InternalChangeState( CommandStruct aCmd )
		{
			// Replaces only the top; on an empty stack the new state is simply added, with no
			// OnExit.
			InvokeTopStateAction( EStateAction.OnExit );
			if( mCurrentStates.Count > 0 ) {
				mCurrentStates.RemoveAt( mCurrentStates.Count - 1 );
			}

			State = aCmd.StateId;
			mCurrentStates.Add( aCmd.StateId );

			if( StateChanged != null ) {
				StateChanged( aCmd.StateId );
			}
			InvokeTopStateAction( EStateAction.OnEnter );
		}

		private void InternalOverride( CommandStruct aCmd )
		{
			// Unlike ChangeState, no callbacks run and StateChanged is not raised.
			mCurrentStates.Clear();
			State = aCmd.StateId;
			mCurrentStates.Add( aCmd.StateId );
		}

		private void InvokeCurrentStates( EStateAction aAction )
		{
			for( int i = 0; i < mCurrentStates.Count; i++ ) {
				m_StateMap[mCurrentStates[i]].Invoke( (int)aAction );
			}
		}

		private StateObject GetTopState()
		{
			if( mCurrentStates != null && mCurrentStates.Count > 0 ) {
				return m_StateMap[mCurrentStates[mCurrentStates.Count - 1]];
			}

			return null;
		}

		public int GetTopCurrentState()
		{
			if( mCurrentStates.Count > 0 ) {
				return mCurrentStates[mCurrentStates.Count - 1];
			}

			// -1 stands for an empty stack, so an enum state with value -1 could not be told apart
			// from it.
			return -1;
		}

		public bool ContainedInCurrent( int aState )
		{
			if( mCurrentStates.Count > 0 ) {
				return mCurrentStates.Contains(aState);
			}

			return false;
		}
		
		private void InvokeTopStateAction( EStateAction aAction )
		{
			if( mCurrentStates.Count > 0 ) {
				m_StateMap[mCurrentStates[mCurrentStates.Count - 1]].Invoke( (int)aAction );
			}
		}

		internal struct CommandStruct
		{
			public EStateCommand StateCommand;
			/// <summary>
			/// Left at 0 for pop commands, which do not read it.
			/// </summary>
			public int              StateId;
		}
	}

	internal class StateObject
	{
		private int               m_ActionCount;
		private Action[] m_Actions;

		public StateObject()
		{
			// The array is sized by the enum's Count member, so each EStateAction value below
			// Count indexes one slot.
			m_ActionCount = Convert.ToInt32( EStateAction.Count );
			m_Actions      = new Action[m_ActionCount];
		}

		public void Invoke( int aIndex )
		{
			// Actions with no registered callback are skipped.
			if( m_Actions[aIndex] != null ) {
				m_Actions[aIndex]();
			}
		}

		public void RemoveAction( EStateAction aAction )
		{
			int index        = Convert.ToInt32( aAction );
			m_Actions[index] = null;
		}

		public void SetAction( EStateAction aAction, Action aCallback )
		{
			int index        = Convert.ToInt32( aAction );
			m_Actions[index] = aCallback;
		}
	}
}
