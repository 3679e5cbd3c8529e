/*
 * Drives the collection screen, character profiles, code scanning and recipe unlocking end to end.
 * Each test seeds a save through TestGame and runs text commands such as tap, key, wait and
 * camera. It then checks the text dump from Host.Show or the printed output, and reads back the
 * Player's records and PlayerPrefs. StartWith and Record are the shared seeding and lookup
 * helpers. CodeImage writes a Data Matrix picture to disk, and a camera command is given its path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Datamatrix;

public class CollectionJobsTests
{
	/// <summary>
	/// Path prefix of each character cell in the ViewAll recipe group; a character's id follows it,
	/// as in All + "apple".
	/// </summary>
	const string All = "UI/CollectionDialog/container/recipeGroupViewPrefab (ViewAll)/container/recipeViewPrefab(Clone)/container/";
	const string Profile = "UI/ProfileDialog/";

	/// <summary>A veteran with the given per-character flags saved, such as ("apple", "IsOwned").</summary>
	static string StartWith(int coins, params (string id, string flag)[] flags)
	{
		Dictionary<string, int> saved = TestGame.Veteran(coins);
		foreach ((string id, string flag) in flags)
			saved[string.Format(CharacterRecord.KeyFormatPrefix + flag, id)] = 1;
		return TestGame.Start(saved);
	}

	static CharacterRecord Record(string id)
	{
		// Goes through the shared Player, so it reflects the running game rather than the save
		// dictionary.
		return Singleton<Player>.Shared.GetRecord(Shopdex.Main.GetCharacter(id));
	}

	/// <summary>A Data Matrix code of the text, drawn by ZXing.Net's writer into a 24-bit BMP with a white margin.</summary>
	static string CodeImage(string text)
	{
		BitMatrix code = new DataMatrixWriter().encode(text, BarcodeFormat.DATA_MATRIX, 0, 0);
		// Each module becomes a 10 by 10 pixel block inside an 80-pixel white border. BMP rows
		// must be a multiple of 4 bytes, so row is the 24-bit row width rounded up to one: a
		// 300-pixel width gives 900 bytes unchanged, while 301 pixels gives 903, rounded to 904.
		int scale = 10, margin = 80, w = code.Width * scale + 2 * margin, h = code.Height * scale + 2 * margin, row = (w * 3 + 3) & ~3;
		// A fresh GUID name, so no two images share a file.
		string file = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N") + ".bmp");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		using (BinaryWriter bmp = new BinaryWriter(File.Create(file)))
		{
			// The 14-byte file header: the BM signature, the file size (54 header bytes plus the
			// pixel data), a reserved zero, and the pixel data offset of 54.
			bmp.Write((byte)'B'); bmp.Write((byte)'M'); bmp.Write(54 + row * h); bmp.Write(0); bmp.Write(54);
			// The 40-byte info header: width, a positive height that makes rows run bottom-up, one
			// plane and 24 bits per pixel.
			bmp.Write(40); bmp.Write(w); bmp.Write(h); bmp.Write((short)1); bmp.Write((short)24);
			// No compression, the pixel data size, and zero for the resolution and palette fields.
			bmp.Write(0); bmp.Write(row * h); bmp.Write(0); bmp.Write(0); bmp.Write(0); bmp.Write(0);
			// Rows go from y = h - 1 down to 0, so the first stored row is the picture's bottom
			// and y = 0, the code's first matrix row, ends up on top.
			for (int y = h - 1; y >= 0; y--)
			{
				// x counts bytes, not pixels: x / 3 is the pixel column, and all three channel
				// bytes of a pixel get the same value.
				for (int x = 0; x < row; x++)
				{
					int mx = (x / 3 - margin) / scale, my = (y - margin) / scale;
					// The margin tests come first because integer division rounds toward zero: at
					// pixel column 75, (75 - 80) / 10 is 0, which would read module 0 inside the
					// border.
					bool dark = x < w * 3 && x / 3 >= margin && y >= margin && mx < code.Width && my < code.Height && code[mx, my];
					// Set modules and the row padding bytes are written as 0, everything else as
					// 255, so the code is black on white.
					bmp.Write(dark || x >= w * 3 ? (byte)0 : (byte)255);
				}
			}
		}
		return file;
	}

	[Fact]
	public void J20_TheCollectionHasATabPerRecipeGroupAndShowsEachCharactersState()
	{
		// Apple is saved as owned and berry as scanned; every other character gets no flag.
		StartWith(0, ("apple", "IsOwned"), ("berry", "IsScanned"));
		TestGame.Run("tap UI/rightFooterButton");
		string screen = Host.Show();
		Assert.Contains("menu: CollectionDialog", screen);
		Assert.Contains("text UI/CollectionDialog/tabContainer/tabFruit/nameText: Fruit Stand", screen);
		Assert.Contains("text UI/CollectionDialog/tabContainer/tabBakery/nameText: Bakery", screen);
		Assert.Contains("button UI/CollectionDialog/currentTabContainer/tabAll", screen);
		// Portrait states as dumped: owned apple is Available, scanned berry and unflagged fig are
		// Locked, and sundae, which only a recipe gives, is SpecialLocked.
		Assert.Contains("look " + All + "apple/portrait: Available", screen);
		Assert.Contains("look " + All + "berry/portrait: Locked", screen);
		Assert.Contains("look " + All + "fig/portrait: Locked", screen);
		Assert.Contains("look " + All + "sundae/portrait: SpecialLocked", screen);

		TestGame.Run("tap UI/CollectionDialog/tabContainer/tabBakery");
		screen = Host.Show();
		Assert.Contains("button UI/CollectionDialog/currentTabContainer/tabBakery", screen);
		Assert.Contains("recipeGroupViewPrefab (Bakery)/container/recipeViewPrefab(Clone)/titleText: Sundae Surprise", screen);
		// Once the Bakery tab is chosen, neither the ViewAll group nor the fig cell is in the
		// dump.
		Assert.DoesNotContain("(ViewAll)", screen);
		Assert.DoesNotContain("/fig", screen);

		// Owned and scanned characters open their profile; a locked one opens nothing.
		TestGame.Run("tap UI/CollectionDialog/tabContainer/tabAll", "tap " + All + "fig");
		Assert.Contains("menu: CollectionDialog", Host.Show());
		TestGame.Run("tap " + All + "berry");
		Assert.Contains("text " + Profile + "nameLabel: Berry Bloom", Host.Show());
		// Escape closes the profile and returns to the collection before apple is tapped.
		TestGame.Run("key Escape", "tap " + All + "apple");
		Assert.Contains("text " + Profile + "nameLabel: Apple Pip", Host.Show());
	}

	[Fact]
	public void J21_TheProfileShowsNameRarityLevelExperienceAndTheScannedBadge()
	{
		Dictionary<string, int> saved = TestGame.Veteran();
		saved["Character.eclair.IsOwned"] = 1;
		saved["Character.eclair.IsScanned"] = 1;
		// LevelIndex counts from zero: the saved 2 is shown as level 3.
		saved["Character.eclair.LevelIndex"] = 2;
		saved["Character.sundae.IsScanned"] = 1;
		TestGame.Start(saved);
		TestGame.Run("tap UI/rightFooterButton", "tap " + All + "eclair");
		string screen = Host.Show();
		Assert.Contains("menu: ProfileDialog", screen);
		Assert.Contains("text " + Profile + "nameLabel: Eclair Elle", screen);
		Assert.Contains("text " + Profile + "rarityLabel: Rare", screen);
		Assert.Contains("text " + Profile + "experienceBar/levelNumber: 3", screen);
		Assert.Contains("text " + Profile + "experienceBar/experienceNumber: 0%", screen);
		Assert.Contains("text " + Profile + "uncappedLevelProgress: 3/15", screen);
		Assert.Contains("text " + Profile + "scannedBadge/label: Scanned!", screen);

		// A recipe-only character not yet owned keeps its name hidden and shows no scanned badge.
		TestGame.Run("key Escape", "tap " + All + "sundae");
		screen = Host.Show();
		Assert.Contains("text " + Profile + "nameLabel: ???", screen);
		Assert.Contains("text " + Profile + "rarityLabel: Epic", screen);
		Assert.DoesNotContain("scannedBadge", screen);
	}

	[Fact]
	public void J22_AScannedCodeMarksItsCharacterAndOpensItsProfileAnimatedThenAsADuplicate()
	{
		StartWith(0, ("eclair", "IsOwned"));
		// The camera gets the image path first; the second right-footer tap opens the scan dialog
		// from the collection, and wait 0.9 stops partway through the reveal.
		string printed = TestGame.Printed("tap UI/rightFooterButton", "camera " + CodeImage("CC-1-05"), "tap UI/rightFooterButton", "wait 0.9");
		// Opening the scan dialog here prints its tutorial video.
		Assert.Contains("movie: scan-tutorial.mp4", printed);
		Assert.True(Record("eclair").IsScanned);
		string screen = Host.Show();
		// The reveal runs: the back and close buttons come back only at its end.
		Assert.Contains("menu: ProfileDialog  stack: TitleMenu > CollectionDialog > ScanDialog > ProfileDialog", screen);
		Assert.DoesNotContain("button UI/backButton", screen);
		Assert.DoesNotContain(Profile + "closeButton", screen);
		// Three more seconds let the reveal finish.
		TestGame.Run("wait 3");
		screen = Host.Show();
		Assert.Contains("text " + Profile + "nameLabel: Eclair Elle", screen);
		Assert.Contains("text " + Profile + "scannedBadge/label: Scanned!", screen);
		Assert.Contains("button " + Profile + "closeButton", screen);
		Assert.Contains("button UI/backButton", screen);

		// Back to the camera, which still sees the code: a duplicate, and the video does not play again.
		printed = TestGame.Printed("key Escape", "wait 1");
		Assert.DoesNotContain("movie:", printed);
		screen = Host.Show();
		Assert.Contains("menu: ProfileDialog", screen);
		Assert.Contains("text " + Profile + "assistDescriptionBody: You've already scanned this Shopkin", screen);
		Assert.Contains("button " + Profile + "closeButton", screen);
	}

	[Fact]
	public void J22_ACodeOfNoCharacterOpensNothing()
	{
		StartWith(0);
		// A code text that matches no character leaves the scan dialog on top after two seconds.
		TestGame.Run("tap UI/rightFooterButton", "camera " + CodeImage("NOT-A-TOY"), "tap UI/rightFooterButton", "wait 2");
		Assert.Contains("menu: ScanDialog", Host.Show());
		// Every character's record is checked, not just one.
		foreach (Character character in Shopdex.Main.Characters)
			Assert.False(Record(character.name).IsScanned);
	}

	[Fact]
	public void J23_ARecipeResultBecomesOwnedWhenEveryIngredientIsOwnedOrScanned()
	{
		// The 5000 coins pay for the jar bought later; honey is owned and cookie scanned before
		// the eclair code is scanned.
		StartWith(5000, ("honey", "IsOwned"), ("cookie", "IsScanned"));
		TestGame.Run("tap UI/rightFooterButton", "camera " + CodeImage("CC-1-05"), "tap UI/rightFooterButton", "wait 3");
		Assert.True(Record("eclair").IsScanned);
		// Scanning alone does not make sundae owned.
		Assert.False(Record("sundae").IsOwned);

		// The next character that becomes owned (here from a jar of unowned commons) checks the recipes.
		TestGame.Run("key Escape", "key Escape", "key Escape", "tap UI/leftFooterButton", "tap UI/BuyDialog/jarsPage/jarPanels0/buyButton");
		Assert.True(Record("sundae").IsOwned);
		// The ownership is also written to PlayerPrefs under the character's key.
		Assert.Equal(1, PlayerPrefs.GetInt("Character.sundae.IsOwned"));
	}
}
