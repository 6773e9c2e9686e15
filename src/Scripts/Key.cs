/*
 * Collectible that registers itself in GameCore.keys at start, hides on any trigger contact, and
 * counts as collected while inactive.
 */
using UnityEngine;

public class Key : MonoBehaviour
{
	private GameCore core;

	void Start()
	{
		core = GameCore.instance;
		// A level holds at most max_keys keys, since slots past the array's end throw.
		core.keys[core.num_keys] = this;
		core.num_keys++;
	}

	void OnTriggerEnter(Collider other)
	{
		core.PlayAudioClip(core.key_clip);
		gameObject.SetActive(false);
	}

	public void Reset()
	{
		gameObject.SetActive(true);
	}

	public bool IsCollected()
	{
		return !gameObject.activeSelf;
	}
}
