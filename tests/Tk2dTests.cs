/*
 * Checks two tk2d pieces without a booted game: a localization sprite mounter takes its sprite
 * from the registered game prefabs after one engine step, and TextFormer breaks a string into
 * lines that fit a collider's width.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class Tk2dTests : EngineTest
	{
		const float Texel = tk2dSpriteDefinition.DefaultTexel;

		[Fact]
		public void ASpriteMounterShowsTheShippedLocalizedSprite()
		{
			GamePrefabs.Register();
			GlobalsBridge.Instance = null;
			LocalizationSpriteMounter logo = new GameObject("Logo").AddComponent<LocalizationSpriteMounter>();
			logo.LocalizationSpriteCollection = "MainMenu";
			logo.LocalizationSpriteName = "Title";
			EngineHost.Step();
			Assert.Equal("Title", logo.GetComponent<tk2dSprite>().CurrentSprite.name);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TextFormerWrapsATextToItsColliderByTheFontsAdvances()
		{
			GameObject hint = new GameObject("Hint", typeof(BoxCollider));
			((BoxCollider)hint.collider).size = new Vector3(105f * Texel, 1f, 1f);	// the placeholder font: 10 texels a char
			tk2dTextMesh text = hint.AddComponent<tk2dTextMesh>();
			text.text = "Find the old key under the bed";
			TextFormer.CreateTextFromCollider(ref text, hint.collider);
			Assert.Equal("Find the\nold key\nunder the\nbed", text.text);
		}
	}
}
