/*
 * Checks the home, map, level select and shop screens by clicking named buttons and reading the
 * lines Block returns. Prefs given to Load are saved before the scene opens, so each test sets the
 * toggles, unlocks, stars or rubies it needs up front.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void Home_TogglesSaveAndFlip_LinksOpen_PlayOpensMap()
	{
		// Sound is saved off before the scene opens, so its toggle starts at off while music
		// starts on.
		Load(0, 0, ("sound_enabled", 0));
		Assert.Equal("SoundToggle <off>", Block("SoundToggle"));
		Assert.Equal("MusicToggle <on>", Block("MusicToggle"));
		Do("click SoundToggle");
		Do("click MusicToggle");
		Assert.Equal("SoundToggle <on>", Block("SoundToggle"));
		Assert.Equal("MusicToggle <off>", Block("MusicToggle"));
		Assert.Equal((1, 0), (PlayerPrefs.GetInt("sound_enabled"), PlayerPrefs.GetInt("music_enabled")));
		Assert.Equal("Music last played MainMusic", Block("Music"));
		Do("click Facebook");
		Do("click Rate");
		// Each link click prints one OpenURL line; carriage returns are stripped so the expected
		// newline matches on any platform.
		Assert.Contains("OpenURL: https://www.facebook.com/YOUR_FACEBOOK_PAGE_ID\nOpenURL: market://details?id=YOUR_PACKAGE_NAME", output.ToString().Replace("\r", ""));
		Do("click Play");
		Assert.True(Showing("Map"));
	}

	[Fact]
	public void Map_LevelButtons_BackEscapeAndShop()
	{
		Load(1, 0, ("unlock_level", 2), ("num_star_1", 2));
		Assert.Equal("Level1 <level>|Number \"1\"|Star1 <star>|Star2 <star>", Block("Level1"));
		Assert.Equal("Level2 <level>|Number \"2\"|Current", Block("Level2"));
		Assert.Equal("Level3 <level_locked>|Number \"3\"", Block("Level3"));
		Do("click Shop");
		// Escape leaves the shop open; only after Close and its 0.5 s does escape take the map
		// back home.
		Do("esc");
		Assert.Contains("Rubies \"0\"", Block("ShopDialog"));
		Do("click Close");
		Do("wait 0.5");
		Do("esc");
		Assert.True(Showing("Home"));
		Load(1);
		Do("click Back");
		Assert.True(Showing("Home"));
	}

	[Theory]
	[InlineData(20, 1)]
	[InlineData(21, 2)]
	public void Map_ScrollsToTheUnlockedLevelsWorld(int unlock, int page)
	{
		Load(1, 0, ("unlock_level", unlock));
		Assert.StartsWith("Worlds page " + page, Block("Worlds"));
	}

	[Fact]
	public void StartLevelDialog_ShowsLevel_StartOpensItOnceClosed()
	{
		Load(1, 0, ("unlock_level", 3), ("num_star_2", 1));
		Do("click Level2");
		string dialog = Block("StartLevelDialog");
		Assert.Contains("Title \"LEVEL 2\"", dialog);
		Assert.Contains("Start|Close|Star1 <star>|Points \"Get 400 points\"|Collect \"Collect specified items\"|Missions|Mission0|Icon <mission1>|Count \"x2\"", dialog);
		Do("click Start");
		Assert.Equal(2, LevelController.GetCurrentLevel());
		// Start saves level 2 at once, yet the LEVEL 2 label appears only after the 0.3 s wait.
		Assert.True(Showing("Map"));
		Do("wait 0.3");
		Assert.Equal("Level \"LEVEL 2\"", Block("Level"));
	}

	[Fact]
	public void SelectLevel_BackGoesToMap()
	{
		Load(3);
		Do("click Back");
		Assert.True(Showing("Map"));
	}

	[Fact]
	public void Shop_FreeRubies_AskFacebookLoginFirst_ThenCreditTen()
	{
		Load(1, 0, ("ruby_balance", 3));
		Do("click Shop");
		Do("click FreeRuby");
		Assert.Equal("Message \"You're not connected. Please connect to Facebook first!\"", Block("Toast").Split('|')[1]);
		// The first click logs in but credits nothing; the second adds 10 to the 3 saved, giving
		// 13.
		Assert.True(FB.IsLoggedIn);
		Do("click FreeRuby");
		Assert.Equal("Message \"You have just received 10 rubies!\"", Block("Toast").Split('|')[1]);
		Assert.Equal(13, CurrencyController.GetBalance());
		Assert.Contains("Rubies \"13\"|Notice \"Any purchase removes the ads\"", Block("ShopDialog"));
	}

	[Fact]
	public void Localization_HomeLabelFromStringsFile_UnknownCodeIsEnglish()
	{
		Load(0);
		Assert.Equal("Label \"Play\"", Block("Label"));
		Assert.Equal(LanguageCode.EN, LocalizationSettings.GetLanguageEnum("en"));
		Assert.Equal(LanguageCode.EN, LocalizationSettings.GetLanguageEnum("xx"));
		Assert.Contains("[XX]", log.ToString());
		// Clearing the log keeps the message for the unknown code out of the check Dispose makes.
		log.GetStringBuilder().Clear();
	}
}
