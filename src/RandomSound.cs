/*
 * Plays one clip picked at random on every enable; the integer Range excludes Length, so every
 * index can come up.
 */
using System;
using UnityEngine;

public class RandomSound : MonoBehaviour
{	
	[SerializeField] private AudioSource audioSource;
	[SerializeField] private AudioClip[] audioClips;

	public void OnEnable()
	{
		audioSource.clip = audioClips[ UnityEngine.Random.Range( 0 , audioClips.Length  ) ];
		audioSource.Play();
	}
	
}
