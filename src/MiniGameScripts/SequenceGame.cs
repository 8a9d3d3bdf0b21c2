/*
 * Runs a repeat-the-pattern minigame: a cutscene demonstrates a slice of an ordered list of
 * element indices, the player repeats it through Event, and each completed step widens the slice
 * until the whole list has been reproduced. Sequence holds the list, the per-step growth counts
 * and a cursor; PrepareSequence fixes the slice before each demonstration, and Trigger checks each
 * input and sets the Status that Event switches on. Coroutines are chained through
 * m_waitForCutscene: IntroSequence or IntermediateSequence start a cutscene and wait until
 * IntroComplete clears the flag and restarts the sequence. On completion OutroSequence starts the
 * win cutscene and delays base.GameComplete by the full playback length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Cutscene))]
[RequireComponent(typeof(SequenceGUI))]
[AddComponentMenu("MiniGames/Game: Sequence")]
public class SequenceGame : MiniGame
{
#region Sequence

	/// <summary>
	/// Holds one pattern's configuration plus the player's position in it; PrepareSequence must run
	/// before a demonstration so the slice bounds match what Trigger will check.
	/// </summary>
	[System.Serializable]
	public class Sequence
	{
		/// <summary>
		/// Failed persists until StartSequence sets Running again, because Trigger only accepts
		/// input while Running or RunningSubstep.
		/// </summary>
		public enum Status
		{
			Running,
			RunningSubstep,
			StepComplete,
			Complete,
			Failed,
			Inactive,
		}

		public string m_sequenceName = "defaultName";

		/// <summary>
		/// Parallel arrays: entry i is the element to hit and the demonstration delay after it.
		/// </summary>
		public int[] m_sequenceIndices;
		public float[] m_sequenceLength;

		/// <summary>
		/// Parallel pair used instead of the game arrays only when m_usePlaybackVersion is set and
		/// a playback is requested; its length may differ from m_sequenceIndices.
		/// </summary>
		public int[] m_sequencePlaybackIndices;
		public float[] m_sequencePlaybackLength;

		/// <summary>
		/// Elements added per step; the running sums are the step goals, e.g. {3,2,2} gives goals
		/// 3, 5 and 7.
		/// </summary>
		public int[] m_increaseSteps;

		public bool m_playOnlyCurrentPart = true;
		public bool m_usePlaybackVersion = true;

		public float m_fastPlaybackSpeed = 1.0f;

		public AudioClip m_successAudioClip;


		//internal
		private Status m_status;
		/// <summary>
		/// Exclusive end index the player must reach to finish the current step.
		/// </summary>
		private int m_currentStepGoal;
		private int m_currentElement;
		private int m_currentStep;
		/// <summary>
		/// Index where the demonstration and the player's repetition begin; Trigger rewinds
		/// m_currentElement here on a wrong input.
		/// </summary>
		private int m_stepStartIndex;


		public Sequence()
		{
			m_currentStepGoal = 0;
			m_currentStep = 0;
			m_currentElement = 0;
		}

		public Status CurrentStatus
		{
			get { return m_status; }
		}

		/// <summary>
		/// Coarse progress with three levels: 0 while the goal still equals the first step's size,
		/// 0.5 after that, 1 once Complete. Needs at least one entry in m_increaseSteps.
		/// </summary>
		public float GetProgress
		{
			get
			{
				if (m_currentStepGoal == m_increaseSteps[0] && m_status != Status.Complete)
					return 0;
				else if (m_status != Status.Complete)
					return 0.5f;
				else
					return 1.0f;
			}	
		}

		public int GetTotalRequiredSteps
		{
			get { return m_increaseSteps.Length;  }
		}

		public AudioClip GetSuccessAudioClip
		{
			get { return m_successAudioClip; }
		}


		/// <summary>
		/// True only when index equals a running sum exactly: with {3,2}, 3 and 5 return true, 4
		/// and 6 return false.
		/// </summary>
		public bool IsStartOfNewStep(int index)
		{
			int totalSummedSteps = 0;
			for(int i = 0; i < m_increaseSteps.Length; i++)
			{
				totalSummedSteps += m_increaseSteps[i];

				if (index == totalSummedSteps)
					return true;
				else if (index < totalSummedSteps)
					return false;
			}
			return false;
		}

		/// <summary>
		/// Sets the slice for the next demonstration from the status Trigger left: StepComplete
		/// advances one step, Complete opens the whole list, and Failed leaves the goal untouched
		/// so the same step is retried.
		/// </summary>
		public void PrepareSequence(bool startFromBeginning)
		{
			// Without m_playOnlyCurrentPart every demonstration and repetition restarts from
			// element 0.
			if (startFromBeginning || !m_playOnlyCurrentPart)
				m_stepStartIndex = 0;

			m_currentElement = m_stepStartIndex;

			if (m_status == Status.StepComplete) {
				//load next step
				m_currentStep++;
				// With {3,2,2} and step 0 just finished, step becomes 1 and the goal 5.
				m_currentStepGoal = GetIndexForStep(m_currentStep);

				Debug.Log("increasing currentStepGoal: " + m_currentStepGoal + " based on step " + m_currentStep + " limited to " + m_sequenceLength.Length);
				// Keeps the goal within the game arrays even if the step counts sum past their
				// length.
				m_currentStepGoal = Mathf.Min(m_currentStepGoal, m_sequenceLength.Length);
			}
			else if (m_status == Status.Complete) {
				m_currentStepGoal = m_sequenceIndices.Length;
			}
			else if (m_status != Status.Failed) 
			{
				//get start of current step
				m_currentStepGoal = GetIndexForStep(m_currentStep);
			}
		}

		/// <summary>
		/// Sum of the first step+1 entries; steps past the end return the total, e.g. {3,2} and
		/// step 5 give 5.
		/// </summary>
		private int GetIndexForStep(int step)
		{
			int totalSummedSteps = 0;
			for(int i = 0; i <= step && i < m_increaseSteps.Length; i++)
			{
				totalSummedSteps += m_increaseSteps[i];
			}
			return totalSummedSteps;
		}

		/// <summary>
		/// Only place that sets Running, reached through IntroComplete after each cutscene.
		/// </summary>
		public void StartSequence()
		{
			if(m_status == Status.Running)
				Debug.LogWarning("Starting an already running sequence.");

			m_status = Status.Running;
		}

		/// <summary>
		/// m_stepStartIndex is left as it was.
		/// </summary>
		public void StopSequence()
		{
			m_currentElement = 0;
			m_currentStep = 0;
			m_currentStepGoal = 0;
			m_status = Status.Inactive;
		}

		/// <summary>
		/// Compares the input with the next expected element; a match advances the cursor and a
		/// mismatch marks Failed and rewinds to the step start.
		/// </summary>
		public void Trigger(int elementIndex)
		{
			if (m_status == Status.Running || m_status == Status.RunningSubstep)
			{
				if (elementIndex == m_sequenceIndices[m_currentElement])
				{
					m_currentElement++;

					if(m_currentElement == m_currentStepGoal)
					{
						m_status = Status.RunningSubstep;
						// Moving the start to the goal means the next demonstration and repetition
						// cover only the newly added elements: with {3,2}, after three hits the
						// player repeats elements 3 and 4.
						if (m_playOnlyCurrentPart)
							m_stepStartIndex = m_currentElement;
					}
					else
					{
						m_status = Status.Running;
					}

					// Reaching the goal ends the call as StepComplete, or as Complete when the
					// goal covers the whole list.
					if(m_currentElement >= m_currentStepGoal)
					{						
						m_status = Status.StepComplete;
						if (m_currentStepGoal == m_sequenceIndices.Length)
							m_status = Status.Complete;
					}
				}
				else
				{
					m_status = Status.Failed;
					m_currentElement = m_stepStartIndex;
				}
			}
			else
				Debug.LogWarning("Triggering not running minigame");
		}




		/// <summary>
		/// Copies the slice from m_stepStartIndex up to the goal (or to the playback length) into
		/// new arrays for PlaySequence.
		/// </summary>
		public void GetCurrentSequence(out int[] indices, out float[] length, bool playbackVersion)
		{
			Debug.Log("Getting sequence: " + (playbackVersion ? "Playback" : "Game"));

			if (!m_usePlaybackVersion)
				playbackVersion = false;

			int lastElement = m_currentStepGoal;
			// A playback ends at the playback array's length but still starts at m_stepStartIndex.
			if (playbackVersion)
				lastElement = m_sequencePlaybackIndices.Length;

			if (lastElement <= m_stepStartIndex)
				Debug.Log("ERROR... some indices of start/current/etc are wrong! currentSteps=" + lastElement + " stepStartIndex=" + m_stepStartIndex);

			int start = m_stepStartIndex;
			indices = new int[lastElement - start];
			length = new float[lastElement - start];

			for (int i = start; i < lastElement; i++)
			{
				if (playbackVersion) {
					indices[i - start] = m_sequencePlaybackIndices[i];
					length[i - start] = m_sequencePlaybackLength[i];
				}
				else {
					indices[i - start] = m_sequenceIndices[i];
					length[i - start] = m_sequenceLength[i];
				}
			}
		}

		/// <summary>
		/// Sums the delays before the last element of the slice, then adds half a second: delays
		/// {1,1,2} from 0 to 3 give 1+1+0.5 = 2.5 seconds, used as cutscene or playback duration.
		/// </summary>
		public float GetLength(bool onlyCurrentPart, bool playbackVersion)
		{
			int lastElement = m_currentStepGoal;
			if (!m_usePlaybackVersion)
				playbackVersion = false;

			if (playbackVersion)
				lastElement = m_sequencePlaybackIndices.Length;

			int start = 0;
			if (onlyCurrentPart)
				start = m_stepStartIndex;

			float sum = 0;
			for (int i = start; i < lastElement-1; i++)
			{
				if(playbackVersion)
				{
					sum += m_sequencePlaybackLength[i];
				}
				else
				{
					sum += m_sequenceLength[i];
				}
			}
			sum += 0.5f;

			return sum;
		}

	}

#endregion

	/// <summary>
	/// Set in Initialize to the chosen sequence's step count and used as the GUI slot count.
	/// </summary>
	public int m_maxProgress = 0;

	public InteractableMiniGameProgress[] m_sequenceObjects;

	public Cutscene m_cutsceneIntermediate;

	public Sequence[] m_sequences;
	/// <summary>
	/// Index into m_sequences, taken from m_subGameIndex in Initialize.
	/// </summary>
	public int m_currentSequence;

	public AudioClip m_failSound;
	public InteractionBase m_failFeedbackInteraction = null;

	//internal
	private int m_currentProgress = 0;

	/// <summary>
	/// Set while a cutscene runs; cleared by IntroComplete or GameComplete, which releases the
	/// waiting coroutines and lets OnCutsceneTriggerEvent play.
	/// </summary>
	private bool m_waitForCutscene = false;
	/// <summary>
	/// Stops repeated wrong inputs before the next cutscene from adding more than one retry.
	/// </summary>
	private bool m_failCountedAsRetry = false;
	private bool m_gameComplete = false;

	//icon prefabs
	private GameObject[] m_iconsDefault;
	/// <summary>
	/// Fixed pools reused in rotation; the m_nextIcon counters wrap to 0 at the pool size.
	/// </summary>
	private GameObject[] m_iconsCorrect;
	private GameObject[] m_iconsFail;
	private int m_nextIconDefault;
	private int m_nextIconFail;
	private int m_nextIconCorrect;


	private enum IconType
	{
		Default,
		Correct,
		Fail,
	}

	private enum IconFadeoutStyle
	{
		None,
		Simple,
		Special
	}

	private const int c_iconFailPoolSize = 4;
	private const int c_iconCorrectPoolSize = 8;
	private const int c_iconDefaultPoolSize = 7;

	/// <summary>
	/// Holds a duration from OutroSequence until WaitForSongToFinish adds Time.time to make it an
	/// end time.
	/// </summary>
	private float m_gameEndTimeOut = 0.0f;

	/// <summary>
	/// Pool slots of correct icons shown since the last step end or failure, animated together as a
	/// batch.
	/// </summary>
	private List<int> m_lastCorrectIcons;


	public override string GetMiniGameType() { return "Sequence Game"; }
	public override bool GameHasLockedScreen() {  return true; }

	#region ExternGame Receiver

	/// <summary>
	/// Callback named for both the intro and the intermediate cutscene in Initialize.
	/// </summary>
	public void IntroComplete()
	{
		m_waitForCutscene = false;
		m_sequences[m_currentSequence].StartSequence();

	}

	/// <summary>
	/// Blocks further Event handling and starts the outro before the base completion logic.
	/// </summary>
	public override void TasksComplete()
	{
		//remove progress.. small time before success cutscene...
		m_gui.HideTask();

		//start sequence display!
		m_gameComplete = true;
		StartCoroutine(OutroSequence());

		base.TasksComplete();
	}

	/// <summary>
	/// Callback of the win cutscene; base completion waits until the playback time stored by
	/// OutroSequence has passed.
	/// </summary>
	public override void GameComplete()
	{
		m_waitForCutscene = false;
		StartCoroutine(WaitForSongToFinish());
	}


	/// <summary>
	/// Stopping by name works because PlayCurrentSequence starts the coroutine with its string
	/// name.
	/// </summary>
	public override void CancelGame()
	{
		StopCoroutine("PlaySequence");
		base.CancelGame();
	}


	/// <summary>
	/// Without a win cutscene the stored duration is 0, so the loop ends at once.
	/// </summary>
	IEnumerator WaitForSongToFinish()
	{
		//wait a while so we are in sync with the song
		m_gameEndTimeOut += Time.time;
		while (Time.time < m_gameEndTimeOut)
		{
			yield return null;
		}

		base.GameComplete();
	}

	#endregion

	#region CutsceneReceiver

	/// <summary>
	/// Plays the demonstration only while a cutscene from this game is waited on; other calls are
	/// logged and ignored.
	/// </summary>
	public void OnCutsceneTriggerEvent()
	{

		if (m_waitForCutscene)
		{
			PlayCurrentSequence();
		}else
		{
			Debug.Log("Dont play... not wait for intro");
		}
	}

	#endregion

	/// <summary>
	/// Picks the sequence, builds GUI slots and icon pools, wires cutscene callbacks, then hands
	/// over to IntroSequence, which calls base.Initialize.
	/// </summary>
	protected override void Initialize()
	{
		m_currentProgress = 0;
		m_gameComplete = false;

		m_currentSequence = m_subGameIndex;
		if(m_sequences.Length <= 0)
		{
			Debug.LogError("No sequences defined! Aborting MiniGame initialization!");
			MiniGameManager.EndMiniGame();
			return;
		}
		// An out-of-range sub-game index falls back to the first sequence.
		if(m_currentSequence >= m_sequences.Length)
		{
			m_currentSequence = 0;
			m_subGameIndex = 0;
		}
		m_maxProgress = m_sequences[m_currentSequence].GetTotalRequiredSteps;


		MiniGameManager.GUIGroup.CreateSlots(m_maxProgress);
		m_lastCorrectIcons = new List<int>();


		//Cutscenes
		if(m_cutsceneWin != null && m_cutsceneIntro != null && m_cutsceneWin.GetInstanceID() == m_cutsceneIntro.GetInstanceID())
		{
			// Both callbacks would otherwise go to one cutscene, so the intro is dropped.
			Debug.LogWarning("Deactivating INTRO cutscene, because its the same as the Success cutscene... different cutscenes required!");
			m_cutsceneIntro = null;
		}

		if(m_cutsceneIntro != null)
		{
			m_cutsceneIntro.Initialize(this, "IntroComplete");
		}
		if (m_cutsceneWin != null)
		{
			m_cutsceneWin.Initialize(this, "GameComplete");
		}
		if (m_cutsceneIntermediate != null)
		{
			m_cutsceneIntermediate.Initialize(this, "IntroComplete");
		}

		VerifySequence();
		CreateIconPrefabs();

		StartCoroutine(IntroSequence());
	}

	/// <summary>
	/// Logs an error for each duplicated m_progressIndex and for each value missing from 0 to n-1,
	/// where n is the count of distinct values: {0,1,3} reports 2 missing.
	/// </summary>
	void VerifySequence()
	{
		//concistenz check to ensure equality of indices with given InputIndex of Triggers

		List<int> usedIndices = new List<int>();

		for (int i = 0; i < m_sequenceObjects.Length; i++)
		{
			if (usedIndices.Contains(m_sequenceObjects[i].m_progressIndex))
			{
				Debug.LogError("Two or more sequence objects share the same identification parameter! (" + m_miniGameID + ")");
			}
			else
			{
				usedIndices.Add(m_sequenceObjects[i].m_progressIndex);
			}
		}

		for (int i = 0; i < usedIndices.Count; i++)
		{
			if (!usedIndices.Contains(i))
			{
				Debug.LogError("Sequence parameter invalid: continuous range from 0 - n is required! (" + m_miniGameID + ")");
			}
		}
	}

	/// <summary>
	/// Instantiates every pooled icon up front, inactive and parented to this object.
	/// </summary>
	void CreateIconPrefabs()
	{
		GameObject preFail = (GameObject) Resources.Load("Prefabs/MiniGame_SequenceGame_NoteFail");
		GameObject preCorrect = (GameObject)Resources.Load("Prefabs/MiniGame_SequenceGame_NoteCorrect");
		GameObject preDefault = (GameObject)Resources.Load("Prefabs/MiniGame_SequenceGame_NoteDefault");

		m_iconsFail = new GameObject[c_iconFailPoolSize];
		for (int i = 0; i < c_iconFailPoolSize; i++)
		{
			m_iconsFail[i] = (GameObject)GameObject.Instantiate(preFail);
			m_iconsFail[i].SetActive(false);
			m_iconsFail[i].transform.parent = transform;
		}

		m_iconsCorrect = new GameObject[c_iconCorrectPoolSize];
		for (int i = 0; i < c_iconCorrectPoolSize; i++)
		{
			m_iconsCorrect[i] = (GameObject)GameObject.Instantiate(preCorrect);
			m_iconsCorrect[i].SetActive(false);
			m_iconsCorrect[i].transform.parent = transform;
		}

		m_iconsDefault = new GameObject[c_iconDefaultPoolSize];
		for (int i = 0; i < c_iconDefaultPoolSize; i++)
		{
			m_iconsDefault[i] = (GameObject)GameObject.Instantiate(preDefault);
			m_iconsDefault[i].SetActive(false);
			m_iconsDefault[i].transform.parent = transform;
		}

		m_nextIconCorrect = 0;
		m_nextIconDefault = 0;
		m_nextIconFail = 0;
	}

	/// <summary>
	/// Toggling inactive then active restarts the icon's effects at its new position.
	/// </summary>
	void CreateIcon(Vector3 position, IconType type, IconFadeoutStyle style)
	{
		switch (type)
		{
			case IconType.Default:
				m_iconsDefault[m_nextIconDefault].transform.position = position;
				m_iconsDefault[m_nextIconDefault].SetActive(false);
				m_iconsDefault[m_nextIconDefault].SetActive(true);

				m_nextIconDefault++;
				if (m_nextIconDefault >= c_iconDefaultPoolSize)
					m_nextIconDefault = 0;
				break;
			case IconType.Correct:
				m_iconsCorrect[m_nextIconCorrect].transform.position = position;
				m_iconsCorrect[m_nextIconCorrect].SetActive(false);
				m_iconsCorrect[m_nextIconCorrect].SetActive(true);

				m_lastCorrectIcons.Add(m_nextIconCorrect);

				m_nextIconCorrect++;
				if (m_nextIconCorrect >= c_iconCorrectPoolSize)
					m_nextIconCorrect = 0;

				// A step end starts the batch animation on a copy of the slot list, so clearing
				// the list afterwards does not affect it.
				if (style != IconFadeoutStyle.None)
				{
					//getting end of a sequence step
					StartCoroutine(IconStepCompleteAnimation(m_lastCorrectIcons.ToArray(), style == IconFadeoutStyle.Special));
					m_lastCorrectIcons.Clear();
				}

				break;
			case IconType.Fail:
				m_iconsFail[m_nextIconFail].transform.position = position;
				m_iconsFail[m_nextIconFail].SetActive(false);
				m_iconsFail[m_nextIconFail].SetActive(true);

				m_nextIconFail++;
				if (m_nextIconFail >= c_iconFailPoolSize)
					m_nextIconFail = 0;

				//remove current valid correct indices and fade out
				IconFadeOutCurrentCorrects(m_lastCorrectIcons.ToArray());
				m_lastCorrectIcons.Clear();
				break;
		}

	}

	/// <summary>
	/// After half a second plays the clip for a finished sequence or the one for a finished step on
	/// each icon of the batch.
	/// </summary>
	IEnumerator IconStepCompleteAnimation(int[] lastCorrectIcons, bool sequenceComplete)
	{
		if(sequenceComplete)
			yield return new WaitForSeconds(0.5f);
		else
			yield return new WaitForSeconds(0.5f);

		for (int i = 0; i < lastCorrectIcons.Length; i++)
		{
			Animation anim = m_iconsCorrect[lastCorrectIcons[i]].GetComponentInChildren<Animation>();
			if(sequenceComplete)
				anim.CrossFade("sequenceGame_Note_Correct3_Animation", 0.25f, PlayMode.StopSameLayer);
			else
				anim.CrossFade("sequenceGame_Note_Correct2_Animation", 0.25f, PlayMode.StopSameLayer);
		}
	}

	void IconFadeOutCurrentCorrects(int[] lastCorrectIcons)
	{
		for (int i = 0; i < lastCorrectIcons.Length; i++)
		{
			Animation anim = m_iconsCorrect[lastCorrectIcons[i]].GetComponentInChildren<Animation>();
			anim.CrossFade("sequenceGame_Note_Correct4_Animation", 0.25f, PlayMode.StopSameLayer);
		}
	}


	/// <summary>
	/// The faster playback version is chosen only after the sequence is Complete, i.e. in the
	/// outro.
	/// </summary>
	void PlayCurrentSequence()
	{
		//determine current length (perfectFlawless)
		bool gameVersion = !(m_sequences[m_currentSequence].CurrentStatus == Sequence.Status.Complete);

		StartCoroutine("PlaySequence", !gameVersion);
	}

	/// <summary>
	/// Fires each element's triggers in order, waiting its delay between them; the game version
	/// also shows a default icon.
	/// </summary>
	IEnumerator PlaySequence(bool playbackVersion)
	{
		int[] indices = null;
		float[] length = null;

		yield return new WaitForSeconds(0.1f);

		m_sequences[m_currentSequence].GetCurrentSequence(out indices, out length, playbackVersion);

		// m_progress reaches 1 only after completion, so this clip plays only in the outro.
		if (m_progress >= 1.0f && m_sequences[m_currentSequence].GetSuccessAudioClip != null)
		{
			//success
			SoundManager.PlayClipAtPosition(m_sequences[m_currentSequence].GetSuccessAudioClip, this.transform.position);
		}

		for (int i=0; i<indices.Length; i++)
		{
			if (m_sequenceObjects[indices[i]].m_externTrigger != null)
			{
				m_sequenceObjects[indices[i]].m_externTrigger.Trigger();
				if(!playbackVersion)
					CreateIcon(m_sequenceObjects[indices[i]].transform.position, IconType.Default, IconFadeoutStyle.None);
			}
			else
			{
				Debug.LogWarning("No Interactable for triggering during sequence playback");
			}

			// In a playback with a success clip the per-element positive trigger is skipped.
			if (!playbackVersion || m_sequences[m_currentSequence].m_successAudioClip == null)
			{
				if(m_sequenceObjects[indices[i]].m_auxiliaryTriggerPositive != null)
					m_sequenceObjects[indices[i]].m_auxiliaryTriggerPositive.Trigger();
				else
					Debug.LogWarning("AuxTrigger not found! Skipping...");
			}

			// Playback delays are divided by m_fastPlaybackSpeed: 0.8 seconds at speed 2 becomes
			// 0.4.
			yield return new WaitForSeconds(length[i] * (playbackVersion ? (1.0f/(m_sequences[m_currentSequence].m_fastPlaybackSpeed)) : 1.0f));
		}

		yield return new WaitForSeconds(0.75f);
	}

	/// <summary>
	/// PrepareSequence runs before the cutscene so its length and the demonstration use the first
	/// step's slice.
	/// </summary>
	IEnumerator IntroSequence()
	{

		if (m_cutsceneIntro != null && !m_waitForCutscene)
		{
			m_waitForCutscene = true;
			m_sequences[m_currentSequence].PrepareSequence(false);
			m_cutsceneIntro.StartCutscene(m_sequences[m_currentSequence].GetLength(true, false));
			m_failCountedAsRetry = false;

			//wait for cutscene to finish
			while (m_waitForCutscene)
			{
				yield return null;
			}
		}

		// Input is enabled only after the intro is done, or at once without an intro.
		base.Initialize();
		((SequenceGUI)m_gui).AddIconShadows(m_maxProgress);
	}

	/// <summary>
	/// Runs after a step end or a failure: prepares the next slice or gives fail feedback, replays
	/// the demonstration, then re-enables input.
	/// </summary>
	IEnumerator IntermediateSequence()
	{
		if (m_cutsceneIntermediate != null && !m_waitForCutscene)
		{
			m_waitForCutscene = true;


			//play fail sound when failed
			if (m_sequences[m_currentSequence].CurrentStatus != Sequence.Status.Failed)
			{
				m_sequences[m_currentSequence].PrepareSequence(false);
			}
			else
			{
				//play FAIL sound and show icons
				SoundManager.PlayClip(m_failSound);

				if(m_failFeedbackInteraction != null)
					m_failFeedbackInteraction.Trigger();

				yield return new WaitForSeconds(0.15f);
			}

			m_cutsceneIntermediate.StartCutscene(m_sequences[m_currentSequence].GetLength(true, false));
			m_failCountedAsRetry = false;

			//wait for cutscene to finish
			while (m_waitForCutscene)
			{
				yield return null;
			}
		}

		
		base.Initialize();		// in hard... but overwrite clicks.. continue game

	}

	/// <summary>
	/// Waits for any running cutscene, shows the icons, resets the slice to the full list and times
	/// the win playback.
	/// </summary>
	IEnumerator OutroSequence()
	{
		if (m_cutsceneWin != null)
		{
			while (m_waitForCutscene)
				yield return null;

			m_waitForCutscene = true;
			m_gui.BounceIcons();
			yield return new WaitForSeconds(1.5f);
				
			m_gui.HideProgress();

			// Status is Complete here, so the goal becomes the whole list and the start returns to
			// 0.
			m_sequences[m_currentSequence].PrepareSequence(true);

			m_gameEndTimeOut = m_sequences[m_currentSequence].GetLength(false, true) * (1.0f/(m_sequences[m_currentSequence].m_fastPlaybackSpeed));
			float SongTime = 2;
			// The cutscene gets a fixed 2 seconds; the playback length goes to m_gameEndTimeOut
			// instead.
			m_cutsceneWin.StartCutscene(SongTime);

			while (m_waitForCutscene)
				yield return null;
		}
		else
		{
			yield return null;
			GameComplete();
		}
		

		//Minigame.ENDED event triggered
	}

	/// <summary>
	/// Routes each player input through Trigger, then picks icons, sounds, progress and follow-up
	/// coroutines from the resulting status.
	/// </summary>
	protected override void Event(int eventIndex, int eventIcon)
	{

		if (!m_gameComplete)
		{
			//Minigame running
			if (m_sequences[m_currentSequence] != null)
			{
				m_sequences[m_currentSequence].Trigger(eventIndex);

				switch (m_sequences[m_currentSequence].CurrentStatus)
				{
					case Sequence.Status.Running:	//user hit correct and goes on
						CreateIcon(m_sequenceObjects[eventIndex].transform.position, IconType.Correct, IconFadeoutStyle.None);
						break;
					case Sequence.Status.RunningSubstep:	//user completed a running step of the game
						CreateIcon(m_sequenceObjects[eventIndex].transform.position, IconType.Correct, IconFadeoutStyle.Simple);
						break;					
					case Sequence.Status.Failed:	//user hit a wrong component
						CreateIcon(m_sequenceObjects[eventIndex].transform.position, IconType.Fail, IconFadeoutStyle.None);
						// Repeated wrong inputs while Failed reach this case again because Trigger
						// leaves the status as it is.
						if (!m_failCountedAsRetry)
						{
							SoundManager.PlayLooseSound(0.25f);		// play fail sound
							++m_retryCount;
						}
						m_failCountedAsRetry = true;
						StartCoroutine(IntermediateSequence());		// do gui updates, etc
						break;
					case Sequence.Status.StepComplete:		//user completed a step of game that gives progress &&  not complete
						SoundManager.PlayWinSound(0.25f);
						TutorialManager.UserCancelledTutorial();

						CreateIcon(m_sequenceObjects[eventIndex].transform.position, IconType.Correct, IconFadeoutStyle.Special);
						// m_currentProgress is recomputed only after this switch, so the GUI
						// receives the value from the previous input.
						m_gui.SetProgress(m_currentProgress, eventIcon);
						StartCoroutine(IntermediateSequence());		// do gui updates, etc
						break;
					case Sequence.Status.Complete:	//user completed sequence successfully
						CreateIcon(m_sequenceObjects[eventIndex].transform.position, IconType.Correct, IconFadeoutStyle.Special);
						m_gui.SetProgress(m_currentProgress, eventIcon);
						TasksComplete();
						break;
					case Sequence.Status.Inactive:		//should not happen... probably a bug?
						Debug.LogWarning("Inactive sequence has been triggered... probably a bug, please check!");
						break;
					default:
						Debug.LogError("Unknown Sequence.Status during event triggering: " + m_sequences[m_currentSequence].CurrentStatus);
						break;
				}

				// Element triggers fire after the status switch; the negative one fires for Failed
				// or Inactive, the positive one otherwise.
				if (m_sequenceObjects[eventIndex].m_externTrigger != null)
					m_sequenceObjects[eventIndex].m_externTrigger.Trigger();

				if(m_sequences[m_currentSequence].CurrentStatus == Sequence.Status.Failed || m_sequences[m_currentSequence].CurrentStatus == Sequence.Status.Inactive)
				{
					if (m_sequenceObjects[eventIndex].m_auxiliaryTriggerNegative != null)
						m_sequenceObjects[eventIndex].m_auxiliaryTriggerNegative.Trigger();
				}
				else
				{
					if (m_sequenceObjects[eventIndex].m_auxiliaryTriggerPositive != null)
						m_sequenceObjects[eventIndex].m_auxiliaryTriggerPositive.Trigger();
				}

				// Mathf.RoundToInt rounds halves to even: 0.5 with three steps gives 1.5, stored
				// as 2.
				m_currentProgress = Mathf.RoundToInt(m_sequences[m_currentSequence].GetProgress * m_maxProgress);
				m_progress = m_sequences[m_currentSequence].GetProgress;
			}
			else
			{
				Debug.LogWarning("SequenceGame event triggered, although current sequence is null");
			}
		}
	}

	
}
