// Stand-in for SmoothMoves (BoneAnimation, UserTriggerEvent): no bones or meshes; a BoneAnimation plays the clips its data lists (name, length, loop, trigger events), advances them each Update by Time.deltaTime and fires each clip's trigger events at their times to the registered delegates; texture swaps and mesh colour are kept.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	[Serializable]
	public class UserTriggerEvent
	{
		public float time;
		public string tag;
	}

	// A clip and its playing state (as Unity's AnimationState): speed and time can be set while it plays.
	[Serializable]
	public class AnimationClipSM
	{
		public string name;
		public float length = 1f;
		public float speed = 1f;
		public bool loop;
		public List<UserTriggerEvent> triggers = new List<UserTriggerEvent>();
		[NonSerialized]
		public float time;
	}

	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

	public class BoneAnimation : MonoBehaviour
	{
		public List<AnimationClipSM> clips = new List<AnimationClipSM>();
		// The first clip plays whenever the object becomes active.
		public bool playAutomatically = true;
		public Color mMeshColor = Color.white;

		[NonSerialized]
		public AnimationClipSM current;
		// Texture swaps in force: "atlas/texture" -> "new atlas/new texture".
		[NonSerialized]
		public Dictionary<string, string> swappedTextures = new Dictionary<string, string>();
		readonly List<AnimationClipSM> queue = new List<AnimationClipSM>();
		UserTriggerDelegate userTriggerDelegates;

		public AnimationClipSM this[string name]
		{
			get { return clips.Find(c => c.name == name); }
		}

		void OnEnable()
		{
			if (playAutomatically && clips.Count > 0)
				Begin(clips[0]);
		}

		public void RegisterUserTriggerDelegate(UserTriggerDelegate triggerDelegate)
		{
			userTriggerDelegates += triggerDelegate;
		}

		public bool IsPlaying(string name)
		{
			return current != null && current.name == name;
		}

		public void Play()
		{
			if (clips.Count > 0)
				Play(clips[0].name);
		}

		// As Unity's Animation: a clip already playing goes on from where it is.
		public void Play(string name)
		{
			AnimationClipSM clip = Find(name);
			if (clip == null)
				return;
			queue.Clear();
			if (clip != current)
				Begin(clip);
		}

		public void CrossFade(string name)
		{
			Play(name);
		}

		// Plays the clip once the clips playing and queued before it have ended.
		public void PlayQueued(string name)
		{
			AnimationClipSM clip = Find(name);
			if (clip == null)
				return;
			if (current == null)
				Begin(clip);
			else
				queue.Add(clip);
		}

		public void CrossFadeQueued(string name)
		{
			PlayQueued(name);
		}

		public void Stop()
		{
			current = null;
			queue.Clear();
		}

		public void SetMeshColor(Color color)
		{
			mMeshColor = color;
		}

		public void SwapTexture(string originalAtlasName, string originalTextureName, string newAtlasName, string newTextureName)
		{
			swappedTextures[originalAtlasName + "/" + originalTextureName] = newAtlasName + "/" + newTextureName;
		}

		public void RestoreTextures()
		{
			swappedTextures.Clear();
		}

		void Update()
		{
			AnimationClipSM clip = current;
			if (clip == null)
				return;
			float from = clip.time;
			clip.time += Time.deltaTime * clip.speed;
			if (clip.time < clip.length)
			{
				Fire(clip, from, clip.time, false);
				return;
			}
			Fire(clip, from, clip.length, true);
			if (current != clip)
				return;
			if (clip.loop && clip.length > 0f)
			{
				clip.time %= clip.length;
				Fire(clip, 0f, clip.time, false);
			}
			else if (queue.Count > 0)
			{
				AnimationClipSM next = queue[0];
				queue.RemoveAt(0);
				Begin(next);
			}
			else
				current = null;
		}

		// Fires the clip's events in [from, to), or [from, to] at the clip's end.
		void Fire(AnimationClipSM clip, float from, float to, bool toEnd)
		{
			foreach (UserTriggerEvent e in clip.triggers.ToArray())
				if (e.time >= from && (e.time < to || toEnd && e.time <= to) && userTriggerDelegates != null)
					userTriggerDelegates(e);
		}

		void Begin(AnimationClipSM clip)
		{
			clip.time = 0f;
			current = clip;
		}

		AnimationClipSM Find(string name)
		{
			AnimationClipSM clip = this[name];
			if (clip == null)
				Debug.LogWarning("BoneAnimation " + gameObject.name + ": no clip \"" + name + "\"");
			return clip;
		}
	}
}
