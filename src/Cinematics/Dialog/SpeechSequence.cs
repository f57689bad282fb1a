using System;
using UnityEngine;
using SimpleRx;
using Camera_GUI.GUI;
using Camera_GUI.GUI.HUD;

namespace Cinematics.Dialog
{
	using Events;
	using Sequences;
	
	/*
	 * In addition to the actual dialog sentences, a dialog can also contain additional
	 * events to execute along the way. These events are executed concurrently with the
	 * sentence display and can generally have any kind of duration.
	 */
	[AddComponentMenu("Heart&Slash/Sequence/Speech sequence")]
	public class SpeechSequence : TimedEventBehaviour
	{
		private MenuController MenuController
		{
			get
			{
				if (menuController == null)
				{
                    menuController = UnityEngine.Object.FindObjectOfType<MenuController>();
				}

				return menuController;
			}
		}
		
		private bool SkipShown
		{
			get { return skipShown; }
			set
			{
				skipShown = value;

				if (skipShown)
				{
					SpeechEvent.ShowSkip();
				}
				else
				{
					SpeechEvent.HideSkip();
				}
			}
		}

		/*
		 * Container for dialog speeches with optional associated events.
		 */
		[Serializable]
		public class SpeechConfig
		{
			/*
			 * An event that is run together with the speech. 
			 */
			public IEvent Event { get { return associatedEvent.Result; } }

			/*
			 * If this flag is set, the user may skip the current speech even if it involves
			 * another event besides the speech particle itself. Generally, skipping an
			 * speech is only allowed if the speech has no other associated event, because
			 * many of those are not actually ever skippable. 
			 */
			public bool AllowManualInput { get { return allowManualInput; } }

			/*
			 * Skip automatically as soon as the user skips. 
			 */
			public bool AutoSkip { get { return autoSkip; } }
			
			/*
			 * Skip the speech whenever the associated event is complete. 
			 */
			public bool SkipOnEventFinish { get { return skipOnEventFinish; } }
			
			/*
			 * Keep running the event if skipping the speech. 
			 */
			public bool PersistentEvent { get { return persistentEvent; } }

			[SerializeField]
			private IEventProxy associatedEvent;

			[SerializeField]
			private bool allowManualInput = true;

			[SerializeField]
			private bool autoSkip;

			[SerializeField]
			private bool skipOnEventFinish;

			[SerializeField]
			private bool persistentEvent;
		}
		
		/*
		 * If True, the speech may be skipped by pressing the menu button.
		 */
		[SerializeField]
		private bool skippable;

		private IDialogProvider dialogProvider;

		private IDialog dialog;

		private MenuController menuController;
		
		private bool skipShown;

		/*
		 * ID of dialog to run. 
		 */
		[SerializeField]
		private string dialogID;
		public string DialogID
		{
			get { return dialogID; }
			set
			{
				// Null or empty IDs are ignored, keeping the previously set dialog.
				if (!String.IsNullOrEmpty(value))
					dialogID = value;
			}
		}

		public override bool RunIfSkipping
		{
			get { return true; }
		}

		/*
		 * All events in this sequence. 
		 */
		[SerializeField]
		private SpeechConfig[] speechOptions;

		/*
		 * Unsubscriber for CurrentEvent. 
		 */
		private IDisposable eventUnsubscriber;

		/*
		 * Speech event that communicates with the displayed dialog box. 
		 */
		private SpeechEvent speechEvent;
		private SpeechEvent SpeechEvent
		{
			get
			{
				if (speechEvent == null)
				{
					// Created lazily so that a dialog with only events never adds a SpeechEvent
					// component.
					speechEvent = gameObject.AddComponent<SpeechEvent>();
				}

				return speechEvent;
			}
		}

		/*
		 * Unsubscriber for CurrentSpeech. 
		 */
		private IDisposable speechUnsubscriber;

		/*
		 * Index of current speech and event. 
		 */
		private int speechIdx;

		/*
		 * CurrentEvent property shortcut. 
		 */
		private IEvent CurrentEvent
		{
			get
			{
				// Options may be shorter than the dialog or contain null entries; both count as
				// having no event.
				if (speechIdx >= speechOptions.Length || speechOptions[speechIdx] == null)
					return null;
				return speechOptions[speechIdx].Event;
			}
		}
		
		private bool CurrentAllowsManualInput
		{
			get
			{
                // Without a config entry, manual input defaults to allowed.
                if (speechIdx >= speechOptions.Length || speechOptions[speechIdx] == null)
					return true;
                return speechOptions[speechIdx].AllowManualInput;
			}
		}
		
		private bool CurrentAutoSkips
		{
			get
			{
                if (speechIdx >= speechOptions.Length || speechOptions[speechIdx] == null)
					return false;
                return speechOptions[speechIdx].AutoSkip;
			}
		}
		
		private bool CurrentSkipsOnEventFinish
		{
			get
			{
                if (speechIdx >= speechOptions.Length || speechOptions[speechIdx] == null)
					return false;
                return speechOptions[speechIdx].SkipOnEventFinish;
			}
		}
		
		private bool CurrentEventPersists
		{
			get
			{
                if (speechIdx >= speechOptions.Length || speechOptions[speechIdx] == null)
					return false;
                return speechOptions[speechIdx].PersistentEvent;
			}
		}

		private void Start()
		{
			dialogProvider = DialogProvider.Instance;
		}
		
		protected override void Execute()
		{
			// A running sequence holds at least one subscription; re-entering would overwrite them
			// and leave the old callbacks attached.
			if (eventUnsubscriber != null || speechUnsubscriber != null)
				throw new InvalidOperationException("Cannot run the sequence while it is still executing.");
			
			// Get current dialog from provider
			if (dialogProvider == null)
				dialogProvider = DialogProvider.Instance;

			dialog = dialogProvider.GetDialog(dialogID);

			// Initial state
			skipShown = false;
			// Starting at -1 lets RunNextSpeech increment to 0 before the first check, so the same
			// path serves the first speech and every later one.
			speechIdx = -1;

			RunNextSpeech();
		}
		
		private void Update()
		{
			if (!CanDisplaySkip)
				return;
			
			// The first press only shows the skip prompt; a second press is required to actually
			// skip.
			if (!skipShown && GameInput.WasPressed(new[] { InputButton.MenuStart }))
			{
				// Display at first button press
				SkipShown = true;
			}
			else if (skipShown && GameInput.WasPressed(new[] { InputButton.MenuStart }))
			{
				// Hide at second button press and skip
				SkipShown = false;
				Skip();
				HUDFade._instance.FadeIn(4f); //reset HUDFade
			}
		}
		
		/*
		 * A sequence only allows display of skip controls if it is skippable, actually
		 * running and not already skipping. 
		 */
		private bool CanDisplaySkip
		{
			get
			{
				// Skip input is ignored while the menu is open, so a menu press does not count
				// toward skipping.
				return skippable && Running && !Skipping && !MenuController.MenuDisplayed;
			}
		}

		/*
		 * Must distinguish skipping from the base class, because skipping a speech during an event
		 * may have different behaviour (e.g. pausing the event).
		 */
		private bool skipping;
		private bool Skipping
		{
			get { return skipping; }
			set { skipping = value; }
		}
		
		protected override void DoSkip()
		{
			Skipping = true;
			
			// Skip event
			var event4Skip = CurrentEvent;
			// The event is skipped only if it supports it; otherwise it runs to its normal end.
			if (event4Skip != null && event4Skip is ISkippable)
			{
				((ISkippable)event4Skip).Skip();
			}

			// Skip speech
			if (speechUnsubscriber != null)
			{
				// SpeechEvent is touched only while text is showing, so skipping does not create a
				// new component.
				SpeechEvent.Skip();
			}
		}
		
		private void RunNextSpeech()
		{
			speechIdx++;
			
			// Skip empty speeches
			SkipEmptySpeeches();

			if (!IsSpeechFinished)
			{
				RunCurrentSpeech();
			}
			else
			{
				// Remove speech event from game object
				Destroy(speechEvent);
				SkipShown = false;
				speechEvent = null;

				Complete(TerminationState.Success);
			}
		}
		
		private bool IsSpeechFinished
		{
			get
			{
                // The sequence ends only when both the dialog text and the speech options are
                // exhausted; either list may be longer, e.g. 3 speeches and 5 options run through
                // index 4.
                return speechIdx >= dialog.SpeechCount && speechIdx >= speechOptions.Length;
			}
		}
		
		private void SkipEmptySpeeches()
		{
			// Advance to next non-empty speech
			while (!IsSpeechFinished && CanSkipCurrentSpeech)
				speechIdx++;
		}

		// When making a new, empty dialog, while it is empty it also has speech options with all their settings.
		// However, the behaviour is exactly the same as if there are no speech options, hence the condition.
		private bool IsCurrentSpeechEmpty
		{
			get
			{
                return CurrentEvent == null && !dialog.HasSpeechAt(speechIdx);
			}
		}
		
		/* 
		 * Can skip the current speech automatically if either it is empty (no matter what flags
		 * are set) or it is skippable and skipping mode is active. 
		 */
		private bool CanSkipCurrentSpeech
		{
			get
			{
				// While skipping, a speech is passed over unless its event insists on running; an
				// empty speech is passed over regardless of flags.
				return IsCurrentSpeechEmpty || Skipping && (CurrentEvent == null || !CurrentEvent.RunIfSkipping);
			}
		}
		
		/*
		 * Run the current speech in parallel with its optional event. Notice that this method
		 * is called in two different situations: a) when the first speech is about to run,
		 * and b) when the other possible processes are finished.
		 */ 
		private void RunCurrentSpeech()
		{
			// While skipping, text is never shown; only events that must run are started.
			if (!Skipping && dialog.HasSpeechAt(speechIdx))
			{
				RunCurrentSpeechText();
			}

			if (CurrentEvent != null)
			{
				// Skippable events are only run if we're not skipping, or in any case if their
				// RunIfSkipping property is set to True
				if (!Skipping || CurrentEvent.RunIfSkipping)
				{
					RunCurrentEvent();
				}
			}
		}
		
		private void RunCurrentSpeechText()
		{
			var speech = dialog.GetSpeech(speechIdx);
			SpeechEvent.Configure(speech, CurrentAllowsManualInput, CurrentAutoSkips, SkipShown);
			// Subscribing before Run ensures a speech that completes immediately is still
			// observed.
			speechUnsubscriber =
				SpeechEvent.WhenComplete.Subscribe(OnSpeechFinished);
			SpeechEvent.Run();
		}
		
		private void RunCurrentEvent()
		{
			var currentEvent = CurrentEvent;

			if (currentEvent is ITimedEvent)
			{
				var timedEvent = (ITimedEvent)currentEvent;
				// Only timed events report completion; an untimed event leaves eventUnsubscriber
				// null, so the speech alone advances the sequence.
				eventUnsubscriber = timedEvent.WhenComplete.Subscribe(OnEventFinished);
				
				// Run the event
				timedEvent.Run();
			}
			else
			{
				currentEvent.Run();
			}

			// Skip the event as well, in case it was started during skipping
			if (Skipping && currentEvent is ISkippable)
			{
				((ISkippable)currentEvent).Skip();
			}
		}
		
		private void OnEventFinished(TimedEventComplete finished)
		{
			var ev = CurrentEvent;
			// Ignores completions of events other than the current one, and repeats after the
			// subscription was already released.
			if (finished.Event == ev && eventUnsubscriber != null)
			{
				eventUnsubscriber.Dispose();
				eventUnsubscriber = null;

				if (finished.Termination == TerminationState.Success)
				{
					// With no speech text pending, nothing else will advance the sequence, so the
					// event's completion must do it.
					if (speechUnsubscriber == null)
					{
						// No speech here, move on already!
						RunNextSpeech();
					} 
					else if (CurrentSkipsOnEventFinish)
					{
						// The speech finishes on its own once the event is done, instead of
						// waiting for input.
						SpeechEvent.AutoSkip = true;
					}
				}
				else
				{
					// Abortive termination, relay to observers
					Complete(finished.Termination);
				}
			}
		}
		
		public void OnSpeechFinished(TimedEventComplete finished)
		{
			// Completions from a previous speech run or after disposal are ignored, because the
			// shared SpeechEvent is reused for every line.
			if (finished.Event == SpeechEvent && speechUnsubscriber != null)
			{
				speechUnsubscriber.Dispose();
				speechUnsubscriber = null;

				if (finished.Termination == TerminationState.Success)
				{
					// Move on to the next speech, unless event is still running
					if (eventUnsubscriber == null)
					{
						RunNextSpeech();
					}
					else if (CurrentEventPersists)
					{
						// The persistent event keeps running, but its completion must no longer
						// drive the sequence, so the subscription is dropped before moving on.
						eventUnsubscriber.Dispose();
						eventUnsubscriber = null;
						RunNextSpeech();
					}
					else
					{
						// Non-persisting events get skipped when the Speech text finishes.
						var event4Skip = CurrentEvent;
						// Only skippable events can be ended here; a non-skippable event leaves
						// the sequence waiting for its own completion.
						if (event4Skip is ISkippable)
						{
							((ISkippable)event4Skip).Skip();
						}
					}
				}
				else
				{
					// Abortive termination, relay to observers
					Complete(finished.Termination);
				}
			}
		}
		
		// Tear down if destroyed before completion
		private void OnDestroy()
		{
			// Disposing the subscriptions stops callbacks from reaching this destroyed component.
			if (eventUnsubscriber != null)
			{
				eventUnsubscriber.Dispose();
				eventUnsubscriber = null;
			}
			
			if (speechUnsubscriber != null)
			{
				speechUnsubscriber.Dispose();
				speechUnsubscriber = null;
			}
			
			if (speechEvent != null)
			{
				Destroy(speechEvent);
				speechEvent = null;
			}
		}
	}
}
