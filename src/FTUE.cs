using Jigsaw;
using UnityEngine;

public class FTUE : MonoBehaviour
{
	// Configuration
	[Tooltip("Starts the FTUE on every game load")]
	public bool resetOnStart = false; // Whether to reset the FTUE state on game start
	[Tooltip("The key in PlayerPrefs that will store FTUE Completion state")]
	public string storageKey; // Storage key for the completion state

	// Stored FTUE state
	public bool HasCompleted {
		get { return StorageHelper.GetBool(storageKey, false); }
		protected set { StorageHelper.SetBool(storageKey, value); PlayerPrefs.Save(); }
	}

	[Tooltip("The InputHandler tap timeout value to use during the FTUE")] [SerializeField]
	private float tapTimeout = 0.2f; // The InputHandler TapTimeout value to use during the FTUE

	//  FTUE Components
	[Tooltip("The set of instructions to execute for the FTUE")] public InstructionSet instructionSet; 

	// FTUE Completion handler
	public delegate void OnCompletedEventHandler();
	public event OnCompletedEventHandler OnCompletedEvent;

	// Begins execution of the instruction set
	public void StartRunning()
	{
		// Completion is read from storage, so a finished FTUE does not run again in later sessions
		// unless resetOnStart clears it.
		if (!HasCompleted)
		{
			instructionSet.StartRunning();
		}
	}

	// Getter for the tap timeout value
	public float TapTimeout
	{
		get
		{
			return tapTimeout;
		}
	}

	// Called when the object is initialized
	private void Awake()
	{
		// Subscribed here and removed in OnDestroy, so the instruction set keeps no handler after
		// this object is gone.
		instructionSet.OnCompletedEvent += OnInstructionSetCompleted;

		// Reset the FTUE state if required
		if (resetOnStart)
		{
			HasCompleted = false;
		}
	}

	// Called when the object is about to be destroyed
	private void OnDestroy()
	{
		instructionSet.OnCompletedEvent -= OnInstructionSetCompleted;
	}

	// Callback for when the FTUE is completed
	private void OnInstructionSetCompleted()
	{
		// Stored before listeners are told, so handlers already see HasCompleted as true.
		HasCompleted = true;
		Debug.Log("FTUE Completed");

		if (OnCompletedEvent != null) OnCompletedEvent();
	}
}
