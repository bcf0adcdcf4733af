using System;
using UnityEngine;
using UnityEngine.UI;

// Shows the instructions one at a time; the player taps each to go on to the next
public class InstructionSet : MonoBehaviour
{
	[SerializeField] private Button[] instructions;

	private int current;

	public event Action OnCompletedEvent;

	private void Awake()
	{
		foreach (var instruction in instructions) instruction.onClick.AddListener(ShowNext);
	}

	// Begins with the first instruction
	public void StartRunning()
	{
		current = -1;
		ShowNext();
	}

	private void ShowNext()
	{
		if (current >= 0) instructions[current].gameObject.SetActive(false);
		current++;

		if (current < instructions.Length) instructions[current].gameObject.SetActive(true);
		else if (OnCompletedEvent != null) OnCompletedEvent();
	}
}
