/*
 * Drives both scenes through Scenes.Load and Scenes.Do, the same calls the console example uses,
 * and then checks the objects, PlayerPrefs and Engine.asked. Each Scenes.Do ends with a frame of
 * no length, so a button's effect, including any scene load it asked for, is in place when the
 * next assertion runs. PlayerPrefs outlives a scene load, so a test can set preferences before
 * loading to choose a level, car or score.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The jobs of both scenes, each scene built afresh through the example's own scene code, with the
// store unpaid, no rewarded video ready and the internet check pointed at a closed port here.
public class Jobs {

	/// <summary>
	/// The exact entries that Application.OpenURL records for the rate and more-apps buttons of
	/// both scenes.
	/// </summary>
	const string details = "Application.OpenURL https://play.google.com/store/apps/details?id=com.example.carstunts", developer = "Application.OpenURL https://play.google.com/store/apps/developer?id=Example+Studio";
	/// <summary>
	/// The start of a page that the internet check accepts; a sign-in page served instead keeps the
	/// buttons greyed.
	/// </summary>
	const string page = "<!doctype html><html itemscope=\"\" itemtype=\"http://schema.org/WebPage\">";

	public Jobs (){
		PlayerPrefs.DeleteAll ();
		Store.paid = false;
		AdNetwork.rewardedReady = false;
		WebRequest.DefaultWebProxy = new WebProxy ("http://127.0.0.1:9");
		Engine.asked.Clear ();
	}

	/// <summary>
	/// O searches all objects, hidden or not, and throws when none has the name. On reads
	/// activeSelf, so an object with a hidden parent still counts as on.
	/// </summary>
	static GameObject O (string name) => Engine.objects.First (o => o.name == name);
	static bool On (string name) => O (name).activeSelf;
	static string Text (string name) => O (name).GetComponent<Text> ().text;
	static bool Greyed (string name) => !O (name).GetComponent<Button> ().interactable;
	static bool Frozen => GameObject.FindGameObjectWithTag ("Player").GetComponent<Rigidbody> ().isKinematic;
	static bool Asked (string what) => Engine.asked.Contains (what);
	static void Do (params string[] lines){
		foreach (var line in lines) Scenes.Do (line);
	}

	// Answers each request through the proxy, as the address that the internet check asks would;
	// with no page, never.
	static void Serve (string html){
		// Port 0 lets the system pick a free port, and the proxy moves to it, so every request
		// through the default proxy reaches this listener.
		var server = new TcpListener (IPAddress.Loopback, 0);
		server.Start ();
		WebRequest.DefaultWebProxy = new WebProxy ("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
		// With no page, the listener is started but never accepts, so a request connects and then
		// waits for an answer that never comes.
		if (html == null) return;
		Task.Run (() => {
			for (;;) {
				using var client = server.AcceptTcpClient ();
				var stream = client.GetStream ();
				// Reads the request once and ignores it. Content-Length is html.Length, which
				// equals the byte count only because the pages are ASCII.
				stream.Read (new byte [4096]);
				stream.Write (Encoding.ASCII.GetBytes ("HTTP/1.1 200 OK\r\nContent-Length: " + html.Length + "\r\nConnection: close\r\n\r\n" + html));
			}
		});
	}

	// The shop's four products bought one by one, paid: each its own reward, and the shop closes.
	static void BuyAll (string open){
		// The scores are running totals: 10000, then 10000 + 50000 = 60000, then 160000. Buying
		// no-ads leaves the total at 160000.
		var buys = new [] { "shop_get_10", "shop_get_50", "shop_get_100", "NOAds" };
		var scores = new [] { 10000, 60000, 160000, 160000 };
		for (int i = 0; i < buys.Length; i++) {
			Do (open, buys [i]);
			Assert.Equal (scores [i], PlayerPrefs.GetInt ("Score"));
			Assert.False (On ("shop_canvs"));
		}
		Assert.Equal (1, PlayerPrefs.GetInt ("purchase_no_ads"));
		Assert.True (Greyed ("no_ads_btn"));
	}

	[Fact]
	public void Menu_loading_hides_the_full_bar_and_shows_the_score (){
		PlayerPrefs.SetInt ("Score", 700);
		Scenes.Load ("main_menu");
		// The command wait 1 runs 8 frames of 0.125 s, and bar_fill adds deltaTime / 2 per frame.
		// The bar reaches 0.5 at one second and 1 at two seconds.
		Assert.Equal (0, O ("bar").GetComponent<Image> ().fillAmount);
		Do ("wait 1");
		Assert.True (On ("bar") && On ("BG"));
		Do ("wait 1");
		Assert.False (On ("bar") || On ("BG"));
		Assert.Equal ("700", Text ("total_scor"));
		Assert.False (Greyed ("no_ads_btn"));
		PlayerPrefs.SetInt ("purchase_no_ads", 1);
		// The command wait 0 runs no timed frames, but Scenes.Do still runs one frame of no
		// length, so the scene sees the new preference.
		Do ("wait 0");
		Assert.True (Greyed ("no_ads_btn"));
	}

	[Fact]
	public void Menu_play_loads_inaap (){
		Scenes.Load ("main_menu");
		Do ("play");
		// The scene changes only at the next frame, which the frame after the command supplies;
		// Build leaves inaap empty.
		Assert.Equal ("inaap", Engine.scene);
	}

	[Fact]
	public void Menu_rate_us_and_more_apps_open_their_addresses (){
		Scenes.Load ("main_menu");
		Do ("rateus", "moreapps");
		Assert.True (Asked (details));
		Assert.True (Asked (developer));
	}

	[Fact]
	public void Menu_quit_asks_for_a_rating_then_for_confirmation (){
		Scenes.Load ("main_menu");
		Do ("quit");
		Assert.True (On ("rateus_cnvs"));
		Do ("NO");
		Assert.False (On ("rateus_cnvs"));
		Assert.True (On ("quit_cnvs"));
		Do ("quit_no");
		Assert.False (On ("quit_cnvs") || Asked ("Application.Quit"));
		Do ("quit_yes");
		Assert.True (Asked ("Application.Quit"));
	}

	[Fact]
	public void Menu_shop_opens_and_closes (){
		Scenes.Load ("main_menu");
		Do ("shop_open");
		Assert.True (On ("shop_canvs"));
		Do ("shop_close");
		Assert.False (On ("shop_canvs"));
	}

	[Fact]
	public void Menu_shop_purchases_go_through_the_purchaser (){
		Store.paid = true;
		Scenes.Load ("main_menu");
		BuyAll ("shop_open");
	}

	[Fact]
	public void Menu_volume_first_tap_mutes_and_the_next_unmutes (){
		Scenes.Load ("main_menu");
		Do ("VolumeHandler");
		Assert.Equal (0, AudioListener.volume);
		Assert.True (On ("VolumeOff") && !On ("VolumeOn"));
		Do ("VolumeHandler");
		Assert.Equal (1, AudioListener.volume);
		Assert.True (On ("VolumeOn") && !On ("VolumeOff"));
	}

	[Fact]
	public void Menu_share_sends_the_android_text_intent (){
		Scenes.Load ("main_menu");
		Do ("share");
		Assert.True (Asked ("android: android.content.Intent.setAction(android.content.Intent.ACTION_SEND)"));
		Assert.True (Asked ("android: com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent)"));
	}

	[Fact]
	public void Menu_hiding_the_cross_promotion_asks_for_an_ad (){
		Scenes.Load ("main_menu");
		Do ("CP_Pannel_hide");
		Assert.False (On ("CP_Pannel"));
		Assert.True (Asked ("ad: admob interstitial"));
	}

	[Fact]
	public void Level_starts_the_chosen_car_on_the_chosen_level (){
		Scenes.Load ("main_scene");
		// CurrentLevel counts from 1 and CurrentItemInPlay from 0, so the values 2 and 1 both
		// choose the second entry. The car is placed at that level's position.
		Assert.True (On ("level1") && On ("car1"));
		Assert.Equal ("100", Text ("level_score"));
		PlayerPrefs.SetInt ("CurrentLevel", 2);
		PlayerPrefs.SetInt ("CurrentItemInPlay", 1);
		Scenes.Load ("main_scene");
		Assert.False (On ("level1") || On ("car1"));
		Assert.Equal (O ("level2").transform.position, O ("car2").transform.position);
		Assert.Equal ("200", Text ("level_score"));
	}

	[Fact]
	public void Level_counts_the_mission_time_down (){
		Scenes.Load ("main_scene");
		// The 75 seconds of level1 show as 01:15. The command wait 10 runs 80 frames of 0.125 s,
		// which leaves 65 seconds, shown as 01:05.
		Assert.Equal ("01:15", Text ("timer"));
		Do ("wait 10");
		Assert.Equal ("01:05", Text ("timer"));
	}

	[Fact]
	public void Countdown_format_pads_minutes_and_seconds_with_zeros (){
		Scenes.Load ("main_scene");
		game_handling.time_run = false;
		var g = (game_handling)Scenes.script;
		// An hour or more adds an hour field, and fractions of a second are dropped, so 9.5 reads
		// 00:09.
		Assert.Equal ("01:00:00", g.convertToHHMMSS (3600));
		Assert.Equal ("00:09", g.convertToHHMMSS (9.5f));
	}

	[Fact]
	public void Level_time_out_fails_and_freezes_the_car (){
		Scenes.Load ("main_scene");
		// After 74 seconds, one second is left and nothing has failed. The next second ends the
		// time, and only one interstitial is asked in the frames that follow.
		Do ("wait 74");
		Assert.False (On ("failed_cnvs") || Frozen);
		Do ("wait 1");
		Assert.True (On ("failed_cnvs") && Frozen);
		Assert.Equal ("0", Text ("timer"));
		Assert.True (On ("unlock_all_cars_failed_canvas"));
		PlayerPrefs.SetInt ("purchaseallcars", 1);
		Do ("wait 1");
		Assert.False (On ("unlock_all_cars_failed_canvas"));
		Assert.Equal (1, Engine.asked.Count (a => a == "ad: admob interstitial"));
	}

	[Fact]
	public void Level_internet_check_greys_reset_and_survive_without_the_real_page (){
		Scenes.Load ("main_scene");
		Assert.True (Greyed ("ResetButton") && Greyed ("SurviveVideoButton"));
		// Each Serve moves the proxy before the scene is rebuilt. With the real page only
		// ResetButton turns on, because SurviveVideoButton also needs a ready rewarded video.
		Serve ("<html><body>Sign in to this network</body></html>");
		Scenes.Load ("main_scene");
		Assert.True (Greyed ("ResetButton") && Greyed ("SurviveVideoButton"));
		Serve (page);
		Scenes.Load ("main_scene");
		Assert.False (Greyed ("ResetButton"));
		Assert.True (Greyed ("SurviveVideoButton"));
		Assert.False (O ("SurviveVideoButton").GetComponent<Animator> ().enabled);
		Serve (null);
		// With a server that never answers, loading must still return within 10 seconds and leave
		// ResetButton greyed.
		var clock = System.Diagnostics.Stopwatch.StartNew ();
		Scenes.Load ("main_scene");
		Assert.True (clock.Elapsed.TotalSeconds < 10 && Greyed ("ResetButton"));
	}

	[Fact]
	public void Level_both_revive_buttons_put_the_car_at_the_checkpoint_with_20_s_more (){
		Scenes.Load ("main_scene");
		// Each pass moves the car away and shows the canvas, so each revive button must return the
		// car to checkpoint1 and add 20 seconds by itself.
		Do ("enter checkpoint1");
		foreach (var revive in new [] { "btn_load_from_last_chkpoint", "load_from_last_chkpoint" }) {
			O ("car1").transform.position = default;
			Do ("show chkpoint_cnvs");
			float time = level_setting.missiontime;
			Do (revive);
			Assert.Equal (time + 20, level_setting.missiontime);
			Assert.Equal (O ("checkpoint1").transform.position, O ("car1").transform.position);
			Assert.Equal (O ("checkpoint1").transform.rotation, O ("car1").transform.rotation);
			Assert.False (On ("chkpoint_cnvs"));
		}
		Assert.True (Asked ("ad: unity rewarded video"));
	}

	[Fact]
	public void Level_skip_video_shows_the_failed_canvas (){
		PlayerPrefs.SetInt ("Score", 300);
		Scenes.Load ("main_scene");
		// The timer still reads 01:15 after a second, so the countdown no longer runs.
		Do ("show chkpoint_cnvs", "skip_video", "wait 1");
		Assert.False (On ("chkpoint_cnvs"));
		Assert.True (On ("failed_cnvs"));
		Assert.Equal ("300", Text ("failed_cnvs_totalscore"));
		Assert.Equal ("01:15", Text ("timer"));
	}

	[Fact]
	public void Level_restart_main_menu_and_next_show_an_ad_then_load (){
		// Each button gets a freshly loaded level and a cleared record, so the first two entries
		// are its ad and its load. The next button loads LevelManager, which Build leaves empty.
		foreach (var (button, scene) in new [] { ("restart", "main_scene"), ("main_menu", "main_menu"), ("next", "LevelManager") }) {
			Scenes.Load ("main_scene");
			Engine.asked.Clear ();
			Do (button);
			Assert.Equal (new [] { "ad: unity interstitial", "SceneManager.LoadScene " + scene }, Engine.asked.Take (2));
			Assert.Equal (scene, Engine.scene);
		}
		// Only the next button credits anything: the 100 of level1 once, and UnlockedLevels
		// becomes the default CurrentLevel of 1 plus 1.
		Assert.Equal (100, PlayerPrefs.GetInt ("Score"));
		Assert.Equal (2, PlayerPrefs.GetInt ("UnlockedLevels"));
	}

	[Fact]
	public void Level_pause_freezes_the_car_and_the_countdown_until_resume (){
		Scenes.Load ("main_scene");
		Do ("pause", "wait 5");
		Assert.True (On ("Pause_cnvas") && On ("unlock_all_car_pause_canvas") && Frozen);
		Assert.False (On ("puse_btn") || On ("btns_pannel"));
		Assert.Equal ("01:15", Text ("timer"));
		Do ("resume", "wait 5");
		Assert.False (On ("Pause_cnvas") || Frozen);
		Assert.True (On ("puse_btn") && On ("btns_pannel"));
		Assert.Equal ("01:10", Text ("timer"));
		PlayerPrefs.SetInt ("purchaseallcars", 1);
		Do ("pause");
		Assert.False (On ("unlock_all_car_pause_canvas"));
	}

	[Fact]
	public void Level_shop_freezes_play_and_sells_each_product (){
		Store.paid = true;
		Scenes.Load ("main_scene");
		// The command get_coins freezes the car, clears time_run and greys the shop button; the
		// command cross undoes all three.
		Do ("get_coins");
		Assert.True (On ("shop_canvs") && Frozen && Greyed ("shopbutton"));
		Assert.False (game_handling.time_run);
		Do ("cross");
		Assert.False (On ("shop_canvs") || Frozen || Greyed ("shopbutton"));
		Assert.True (game_handling.time_run);
		BuyAll ("get_coins");
		Assert.False (Frozen);
		Do ("UnlockCars", "UnlockAlllevels");
		Assert.Equal (1, PlayerPrefs.GetInt ("purchaseallcars"));
		Assert.Equal (1, PlayerPrefs.GetInt ("purchasealllevels"));
	}

	[Fact]
	public void Level_settings_show_the_controls_and_stop_the_countdown (){
		var controls = new [] { "setting_cnvs", "cros", "steer", "arrow" };
		Scenes.Load ("main_scene");
		Do ("seting_on", "wait 5");
		Assert.True (controls.All (On));
		Assert.Equal ("01:15", Text ("timer"));
		Do ("setting_off", "wait 5");
		Assert.DoesNotContain (controls, On);
		Assert.Equal ("01:10", Text ("timer"));
	}

	[Fact]
	public void Level_more_games_and_rate_us_open_their_addresses (){
		Scenes.Load ("main_scene");
		Do ("more_games", "rate_US");
		Assert.True (Asked (developer));
		Assert.True (Asked (details));
	}

	[Fact]
	public void Level_setting_gives_the_level_its_own_mission_time (){
		PlayerPrefs.SetInt ("CurrentLevel", 2);
		Scenes.Load ("main_scene");
		// The 3725 seconds of level2 are 1 hour, 2 minutes and 5 seconds.
		Assert.Equal ("01:02:05", Text ("timer"));
	}

	[Fact]
	public void Checkpoint_keeps_the_last_one_that_the_car_passed (){
		Scenes.Load ("main_scene");
		Do ("enter checkpoint1", "enter checkpoint2");
		// Build tags wheel_coliders as wheel, and chk_point records only a Player, so this entry
		// leaves checkpoint2 as the last checkpoint passed.
		Engine.Call (O ("checkpoint1").GetComponent<chk_point> (), "OnTriggerEnter", O ("wheel_coliders").AddComponent<Collider> ());
		Do ("show chkpoint_cnvs", "btn_load_from_last_chkpoint");
		Assert.Equal (O ("checkpoint2").transform.position, O ("car1").transform.position);
	}

	[Fact]
	public void Level_completed_credits_the_score_and_never_lowers_the_unlocked_levels (){
		PlayerPrefs.SetInt ("Score", 50);
		PlayerPrefs.SetInt ("UnlockedLevels", 5);
		Scenes.Load ("main_scene");
		Do ("next");
		// The score is 50 plus the 100 of level1, which gives 150. UnlockedLevels stays at 5,
		// because the next level, 2, is lower.
		Assert.Equal (150, PlayerPrefs.GetInt ("Score"));
		Assert.Equal (5, PlayerPrefs.GetInt ("UnlockedLevels"));
	}

	[Fact]
	public void Purchaser_grants_nothing_unpaid (){
		Scenes.Load ("main_scene");
		Do ("shop_get_10", "shop_get_50", "shop_get_100", "NOAds", "UnlockCars", "UnlockAlllevels");
		Assert.Equal (0, PlayerPrefs.GetInt ("Score"));
		Assert.Equal (0, PlayerPrefs.GetInt ("purchase_no_ads") + PlayerPrefs.GetInt ("purchaseallcars") + PlayerPrefs.GetInt ("purchasealllevels"));
		Assert.False (Greyed ("no_ads_btn"));
	}

	[Fact]
	public void Ads_stop_interstitials_once_no_ads_is_bought_but_not_the_rewarded_video (){
		Scenes.Load ("main_scene");
		// The pause, resume and restart steps ask for both kinds of interstitial; once no-ads is
		// set, the same steps ask only for the rewarded video.
		Do ("pause", "resume", "restart");
		Assert.True (Asked ("ad: admob interstitial") && Asked ("ad: unity interstitial"));
		PlayerPrefs.SetInt ("purchase_no_ads", 1);
		Engine.asked.Clear ();
		Do ("pause", "resume", "load_from_last_chkpoint", "restart");
		Assert.DoesNotContain (Engine.asked, a => a.Contains ("interstitial"));
		Assert.True (Asked ("ad: unity rewarded video"));
	}

	[Fact]
	public void Ads_a_ready_rewarded_video_and_the_real_page_make_survive_interactable (){
		AdNetwork.rewardedReady = true;
		Serve (page);
		Scenes.Load ("main_scene");
		Assert.False (Greyed ("ResetButton") || Greyed ("SurviveVideoButton"));
		Assert.True (O ("SurviveVideoButton").GetComponent<Animator> ().enabled);
	}
}
