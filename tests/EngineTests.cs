/*
 * Gives each test a fresh engine and cleared game statics: the constructor resets the host,
 * singletons, states, static delegates, random seed, audio and paths, and Dispose resets the host
 * again. Tests run one at a time because all of this state is static and shared.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// Each test starts from a fresh engine.
	public abstract class EngineTest : IDisposable
	{
		protected EngineTest()
		{
			EngineHost.Reset();
			GlobalsBridge.Instance = null;
			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.None;
			LevelsManager.levelLoadingState = LevelsManager.LoadingState.None;
			ForgetStaticSubscriptions();
			LocationHintParticleEffecter.HintDestroyedAll();
			LocationTransferHintParticalEffecter.HintDestroyedAll();
			// A fixed seed makes random choices repeat from run to run.
			UnityEngine.Random.seed = 1;
			AudioListener.pause = false;
			AudioListener.volume = 1f;
			Debug.Output = null;
			Resources.RootFolder = Path.Combine(RepoRoot(), "Resources");
			// Each test gets a new temporary folder, so saved data never carries over between
			// tests.
			Application.persistentDataPath = Directory.CreateTempSubdirectory("standin-test").FullName;
		}

		/// The game's static events outlive the objects of a test (as they outlive a level): clear them, as a new run would.
		static void ForgetStaticSubscriptions()
		{
			// Skips readonly and const fields, which cannot be set, and fields of open generic
			// types, whose statics cannot be written.
			foreach (Type type in typeof(GlobalsBridge).Assembly.GetTypes())
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral && !type.ContainsGenericParameters)
						field.SetValue(null, null);
		}

		static string RepoRoot([CallerFilePath] string here = "")
		{
			// The caller's path, tests/EngineTests.cs, loses its file name and then its tests
			// folder, leaving the repository root.
			return Path.GetDirectoryName(Path.GetDirectoryName(here));
		}

		public void Dispose()
		{
			EngineHost.Reset();
		}
	}
}
