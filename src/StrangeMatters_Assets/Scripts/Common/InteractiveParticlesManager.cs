/*
 * Files each InteractiveObjectParticles it is given into a group keyed by its root, either a
 * Window's name or SceneRoot, and lets one system per group play at a time. Added systems start
 * stopped, and the first one in a group starts at once. SwitchSystem hands the turn to the next
 * system when the playing one runs out, and it corrects the turn index when a system is removed.
 * The Start and Stop calls for windows and the scene set a group's active flag, which PlayCurrent
 * checks, so a stopped group stays silent until it is started again.
 */
using System.Collections.Generic;
using UnityEngine;

// Plays the interactive-object sparkles one after another, grouped by their root: the scene or a window.
public class InteractiveParticlesManager
{
	private const string SceneRoot = "";

	/// <summary>
	/// current is the index of the one system allowed to play; while active is false, PlayCurrent
	/// starts none.
	/// </summary>
	private class Group
	{
		public List<InteractiveObjectParticles> systems = new List<InteractiveObjectParticles>();
		public int current = 0;
		public bool active = true;
	}

	private Dictionary<string, Group> groups = new Dictionary<string, Group>();

	public void AddParticles(GameObject particles)
	{
		if (particles == null)
			return;

		InteractiveObjectParticles[] systems = particles.GetComponentsInChildren<InteractiveObjectParticles>(true);
		// A plain ParticleSystem with no InteractiveObjectParticles gets one added, so it can be
		// managed too.
		if (systems.Length == 0 && particles.GetComponent<ParticleSystem>() != null)
		{
			systems = new InteractiveObjectParticles[] { particles.AddComponent<InteractiveObjectParticles>() };
		}
		for (int i = 0; i < systems.Length; i++)
		{
			Add(systems[i]);
		}
	}

	// Called when a system has no particles left (the next of its group starts) or is destroyed (it leaves its group).
	public void SwitchSystem(InteractiveObjectParticles system, bool destroy)
	{
		string rootName;
		Group group = FindGroup(system, out rootName);
		if (group == null)
		{
			// A system that belongs to no group and runs out is added now: it is stopped, and it
			// starts only if its group was empty.
			if (!destroy && system != null)
				Add(system);
			return;
		}

		int index = group.systems.IndexOf(system);
		if (destroy)
		{
			group.systems.RemoveAt(index);
			if (group.systems.Count == 0)
			{
				groups.Remove(rootName);
				return;
			}
			// After a removal, a lower index moves the playing system down one place, so current
			// follows it. Removing the playing system lets the next one take its index, wrapping
			// to 0 past the end: with three systems and current 2, removing index 2 gives current
			// 0.
			if (index < group.current)
			{
				group.current--;
			}
			else if (index == group.current)
			{
				if (group.current >= group.systems.Count)
					group.current = 0;
				PlayCurrent(group);
			}
			return;
		}

		system.StopSystem(false);
		if (index == group.current)
		{
			// Three systems take turns 0, 1, 2, 0; a system that runs out when it is not its turn
			// is only stopped.
			group.current = (group.current + 1) % group.systems.Count;
			PlayCurrent(group);
		}
	}

	public void StartWindowSystem(string rootName)
	{
		Group group = GetGroup(rootName);
		group.active = true;
		PlayCurrent(group);
	}

	public void StopWindowSystem(string rootName)
	{
		Group group = GetGroup(rootName);
		group.active = false;
		StopAll(group, false);
	}

	public void StopSceneSystem(bool clear)
	{
		Group group = GetGroup(SceneRoot);
		group.active = false;
		StopAll(group, clear);
	}

	public void CleanUp()
	{
		groups.Clear();
	}

	private void Add(InteractiveObjectParticles system)
	{
		string rootName;
		if (FindGroup(system, out rootName) != null)
			return;

		Group group = GetGroup(RootName(system));
		group.systems.Add(system);

		// the manager decides when it plays, not the prefab
		ParticleSystem particles = system.GetComponent<ParticleSystem>();
		if (particles != null)
			particles.playOnAwake = false;
		system.StopSystem(true);

		if (group.systems.Count == 1)
		{
			group.current = 0;
			PlayCurrent(group);
		}
	}

	private void PlayCurrent(Group group)
	{
		if (!group.active || group.systems.Count == 0)
			return;
		InteractiveObjectParticles system = group.systems[group.current];
		if (system != null)
			system.StartSystem();
	}

	private void StopAll(Group group, bool clear)
	{
		for (int i = 0; i < group.systems.Count; i++)
		{
			if (group.systems[i] != null)
				group.systems[i].StopSystem(clear);
		}
	}

	private Group GetGroup(string rootName)
	{
		Group group;
		if (!groups.TryGetValue(rootName, out group))
		{
			group = new Group();
			groups.Add(rootName, group);
		}
		return group;
	}

	private Group FindGroup(InteractiveObjectParticles system, out string rootName)
	{
		foreach (KeyValuePair<string, Group> pair in groups)
		{
			if (pair.Value.systems.Contains(system))
			{
				rootName = pair.Key;
				return pair.Value;
			}
		}
		rootName = null;
		return null;
	}

	// Windows are roots with a Window component; everything else belongs to the scene.
	private static string RootName(InteractiveObjectParticles system)
	{
		Transform root = system.transform.root;
		return root.GetComponent<Window>() != null ? root.name : SceneRoot;
	}
}
