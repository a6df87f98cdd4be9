/*
 * Builds level hazards, enemies, bosses, scenery and small prototypes from bare GameObjects, wired
 * the way a scene would wire them. It then drives frames, seconds, triggers, collisions and key
 * presses through Host and asserts what each object does. Most tests start with MakeGoo, which
 * fills the shared Goo and Tentacle fields: the tentacle collider is what hazards touch, and
 * Goo.Health is what they lower. Helpers that read those fields, such as AssertHurts, need MakeGoo
 * called earlier in the same test. The timing values each test assigns are what its later
 * RunSeconds spans are measured against.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// Level objects, scenery and the prototypes, built as a level's scene would hold them.
public class ObjectsTests : GameTest
{
	/// <summary>
	/// Both stay null until MakeGoo runs in the current test; every test gets a fresh instance, so
	/// nothing carries over between tests.
	/// </summary>
	SFGoo Goo;
	Collider2D Tentacle;

	/// <summary>
	/// SetParent with worldPositionStays false keeps the child's local pose, so a new child sits
	/// exactly on its parent's position. With a null parent the object stays at the scene root,
	/// where its world position is zero until set.
	/// </summary>
	static GameObject Go(string name, Transform parent, params System.Type[] types)
	{
		GameObject go = new GameObject(name, types);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// The tentacle child, with its collider, body and SFTentacle, is created before SFGoo is added
	/// to the parent. The closing Step gives all the new components their first frame before the
	/// test touches Goo.Health or moves time on.
	/// </summary>
	void MakeGoo(Vector3 at)
	{
		GameObject goo = Go("Goo", null);
		goo.transform.position = at;
		Tentacle = Go("Tentacle", goo.transform, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(SFTentacle)).GetComponent<Collider2D>();
		Tentacle.gameObject.layer = 8;
		Goo = goo.AddComponent<SFGoo>();
		Host.Step();
	}

	/// <summary>
	/// Checks an absolute Health of 2 rather than a drop of one point. It therefore only fits the
	/// first hit on a goo fresh from MakeGoo, and each test calls it at most once.
	/// </summary>
	void AssertHurts(GameObject hazard)
	{
		Host.Trigger2D(hazard, Tentacle, true);
		Assert.Equal(2, Goo.Health);
	}

	/// <summary>
	/// The RectTransform is listed first so the UI components are added to a UI object, and the
	/// Image gives the Button a graphic to target.
	/// </summary>
	static Button Button(string name, GameObject hud)
	{
		return Go(name, hud.transform, typeof(RectTransform), typeof(Button), typeof(Image)).GetComponent<Button>();
	}

	/// <summary>
	/// The MainCamera tag is what Camera.main looks up. A z of -10 puts the camera in front of the
	/// z = 0 plane where every level object in these tests sits.
	/// </summary>
	static Camera MakeCamera()
	{
		GameObject cam = Go("Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		return cam.GetComponent<Camera>();
	}

	[Fact]
	public void C7_TimedHazards()
	{
		MakeGoo(Vector3.zero);
		GameObject beamGo = Go("Beam", null, typeof(LineRenderer));
		beamGo.SetActive(false);
		SFBeam beam = beamGo.AddComponent<SFBeam>();
		beam.lineren = beamGo.GetComponent<LineRenderer>();
		beam.lineren2 = Go("Line2", beamGo.transform, typeof(LineRenderer)).GetComponent<LineRenderer>();
		beam.start_point = Go("Start", beamGo.transform).transform;
		beam.end_point = Go("End", beamGo.transform).transform;
		AudioSource hum = Go("Sound", beamGo.transform, typeof(AudioSource)).GetComponent<AudioSource>();
		hum.clip = new AudioClip();
		GameObject ray = Go("Ray", beamGo.transform, typeof(BoxCollider2D), typeof(SFEnemy));
		ray.GetComponent<Collider2D>().isTrigger = true;
		// Off for as long as the hum's fade-out, then on.
		beam.Intervals = new[] { 0.5f, 2f };
		beamGo.SetActive(true);
		// Taken as a baseline so the ray's hit is checked as a one-point drop, whatever health the
		// goo starts with.
		int health = Goo.Health;

		Host.Step();
		Assert.False(ray.GetComponent<Collider2D>().enabled);
		Host.RunSeconds(1.1f);
		Assert.True(ray.GetComponent<Collider2D>().enabled);
		Assert.True(beam.lineren.enabled);
		// Once the ray is on, the hum must be playing at full volume, not still fading in.
		Assert.True(hum.isPlaying && hum.volume == 1f);
		Host.Trigger2D(ray, Tentacle, true);
		Assert.Equal(health - 1, Goo.Health);
		Host.RunSeconds(1.6f);
		Assert.False(ray.GetComponent<Collider2D>().enabled);
		Assert.False(beam.lineren2.enabled);
	}

	/// <summary>
	/// T is added last, after the listed component types already exist on the active object. When T
	/// wakes on AddComponent it can therefore find them. The object is also already at its position
	/// by then.
	/// </summary>
	static T Add<T>(string name, Vector3 at, params System.Type[] types) where T : Component
	{
		GameObject go = Go(name, null, types);
		go.transform.position = at;
		return go.AddComponent<T>();
	}

	[Fact]
	public void C7_Acid()
	{
		// Timeline traced by the asserts. With delay 0.5 the pour is emitting at 0.6 s, but the
		// collider is still off, since CollisionEnableDelay is 0.2. By 2.1 s the collider is on
		// and covers the goo. By 4.0 s everything has stopped, including the looping sound, and by
		// 4.6 s a new pour plays at full volume. The end point is at local y -10 under an acid at
		// y 5, so the stream runs from y 5 down to y -5 and passes the goo at (0.5, 0).
		MakeGoo(new Vector3(0.5f, 0, 0));
		SFAcid acid = Add<SFAcid>("Acid", new Vector3(0, 5, 0), typeof(LineRenderer));
		acid.lineren = acid.GetComponent<LineRenderer>();
		acid.end = Go("End", acid.transform).transform;
		acid.end.localPosition = new Vector3(0, -10, 0);
		acid.parts = Go("Drops", acid.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		acid.col = Go("Stream", acid.transform, typeof(BoxCollider2D), typeof(SFEnemy)).GetComponent<BoxCollider2D>();
		// Starts disabled so that only the acid's own timing switches it on; the 0.6 s assert
		// depends on that.
		acid.col.enabled = false;
		acid.delay = 0.5f;
		acid.interval = 2f;
		acid.CollisionEnableDelay = 0.2f;
		// A looping pour that starts over during its fade-out is still stopped at the fade's end.
		AudioSource pour = acid.gameObject.AddComponent<AudioSource>();
		pour.clip = new AudioClip { length = 0.3f };
		pour.loop = true;
		Host.RunSeconds(0.6f);
		Assert.True(acid.parts.enableEmission && acid.lineren.startWidth > 0 && !acid.col.enabled);
		// The stream's collider grows down with the flow and reaches the goo.
		Host.RunSeconds(1.5f);
		Assert.True(acid.col.enabled && acid.col.OverlapPoint(Goo.GetAveragePos()));
		AssertHurts(acid.col.gameObject);
		Host.RunSeconds(1.9f);
		Assert.False(acid.parts.enableEmission || acid.col.enabled || pour.isPlaying);
		Host.RunSeconds(0.6f);
		Assert.True(acid.parts.enableEmission && pour.isPlaying && pour.volume == 1f);
	}

	[Fact]
	public void C7_Press()
	{
		// With Delay 0.5 the press has MoveDown set by 0.6 s. By 3.2 s it has swapped to MoveUp,
		// and by 7.6 s it is back to MoveDown alone. The Head collider is added only after the
		// press exists, and it hurts as an SFEnemy.
		MakeGoo(Vector3.zero);
		SFPressa press = Add<SFPressa>("Press", Vector3.zero, typeof(Animator));
		press.Delay = 0.5f;
		Animator anim = press.GetComponent<Animator>();
		Host.RunSeconds(0.6f);
		Assert.True(anim.GetBool("MoveDown"));
		AssertHurts(Go("Head", press.transform, typeof(BoxCollider2D), typeof(SFEnemy)));
		Host.RunSeconds(2.6f);
		Assert.True(anim.GetBool("MoveUp") && !anim.GetBool("MoveDown"));
		Host.RunSeconds(4.4f);
		Assert.True(anim.GetBool("MoveDown") && !anim.GetBool("MoveUp"));
	}

	[Fact]
	public void C7_ProjectileSpawner()
	{
		MakeGoo(Vector3.zero);
		SFProjectile shot = Add<SFProjectile>("Shot", Vector3.zero, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SFEnemy));
		// The template is kept inactive, and FindObjectsOfType skips inactive objects, so only
		// spawned copies are counted below.
		shot.gameObject.SetActive(false);
		shot.ExplosionPrefab = Go("Boom", null);
		SFProjectileSpawner spawner = Add<SFProjectileSpawner>("Cannon", new Vector3(10, 0, 0));
		spawner.SpawnablePrefab = shot.gameObject;
		spawner.Intervals = new[] { 1f, 2f };
		// Intervals {1, 2}: nothing by 0.9 s. By 1.95 s one shot has flown from x = 10 to between
		// x 0 and 2. A second shot appears after the 2 s interval, counted at 3.05 s in total.
		// That one is single because the first was destroyed on its hit.
		Host.RunSeconds(0.9f);
		Assert.Empty(Object.FindObjectsOfType<SFProjectile>());
		// Shot at 1 s, it flies at the goo.
		Host.RunSeconds(1.05f);
		SFProjectile flying = Object.FindObjectOfType<SFProjectile>();
		Assert.InRange(flying.transform.position.x, 0f, 2f);
		AssertHurts(flying.gameObject);
		Host.Step();
		// A destroyed Unity object compares as false. Instantiate names copies with a "(Clone)"
		// suffix, which is how the explosion left by the hit is found.
		Assert.False(flying);
		Assert.NotNull(GameObject.Find("Boom(Clone)"));
		Host.RunSeconds(1.1f);
		Assert.Single(Object.FindObjectsOfType<SFProjectile>());
	}

	[Fact]
	public void C7_WaterFall()
	{
		// The drop starts inactive at the fall's origin, 10 units above the goo. By 1.5 s, after
		// the 1 s interval, it is within one unit of y 0 and hurts the goo. By 2.1 s it is
		// inactive again, and by 3.1 s it is at local y between 4 and 5.
		MakeGoo(Vector3.zero);
		SFWaterFall fall = Add<SFWaterFall>("WaterFall", new Vector3(0, 10, 0));
		fall.water = Go("Drop", fall.transform, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SFEnemy)).transform;
		fall.water.gameObject.SetActive(false);
		fall.interval = 1f;
		fall.speed = 10f;
		Host.RunSeconds(1.5f);
		Assert.InRange(fall.water.position.y, -1f, 1f);
		AssertHurts(fall.water.gameObject);
		Host.RunSeconds(0.6f);
		Assert.False(fall.water.gameObject.activeSelf);
		Host.RunSeconds(1f);
		Assert.InRange(fall.water.localPosition.y, 4f, 5f);
	}

	[Fact]
	public void C7_RotatingLaser()
	{
		// The wall at x 6 with width 1 has its face at x 5.5, so the beam's collider is 5.5 long.
		// The ceiling at y 4 with height 1 has its bottom at y 3.5, which is where the end point
		// lands after a quarter turn at 90 per second. The disabled collider at x 4.5 must not cut
		// the beam short.
		MakeGoo(new Vector3(3, 0, 0));
		Add<BoxCollider2D>("Wall", new Vector3(6, 0, 0)).size = new Vector2(1, 20);
		Add<BoxCollider2D>("Ceiling", new Vector3(0, 4, 0)).size = new Vector2(20, 1);
		Add<BoxCollider2D>("SwitchedOff", new Vector3(4.5f, 0, 0)).enabled = false;
		SFRotatingLaser laser = Add<SFRotatingLaser>("Laser", Vector3.zero, typeof(BoxCollider2D), typeof(SFEnemy), typeof(spin));
		// Layer 2 is Unity's Ignore Raycast layer, and a mask of 1 selects layer 0 only. The laser
		// therefore never hits itself, and the goo's tentacle on another layer does not stop it,
		// so the goo stays inside the beam.
		laser.gameObject.layer = 2;
		laser.GetComponent<spin>().speed = 90f;
		laser.coll = laser.GetComponent<BoxCollider2D>();
		laser.end_point = Go("End", laser.transform).transform;
		laser.mask = 1;
		Host.Step();
		Assert.Equal(5.5f, laser.coll.size.x, 1);
		Assert.True(laser.coll.OverlapPoint(Goo.GetAveragePos()));
		AssertHurts(laser.gameObject);
		// A quarter turn later it points at the ceiling and misses the goo.
		Host.RunSeconds(1f);
		Assert.Equal(3.5f, laser.end_point.position.y, 1);
		Assert.False(laser.coll.OverlapPoint(Goo.GetAveragePos()));
	}

	GameObject MakeKamikaze(Vector3 at)
	{
		// The Sensor child carries an SFCollisionNotifier, and it is the object the test fires the
		// goo's trigger on. The explosion is created at the scene root, not under the kamikaze.
		// The closing Step lets every component wake before use.
		SFKamikazee kamikaze = Add<SFKamikazee>("Kamikaze", at, typeof(Animator), typeof(SFEnemy));
		kamikaze.anim = kamikaze.GetComponent<Animator>();
		kamikaze.explosion = Go("Explosion", null).transform;
		kamikaze.bomb = Go("Bomb", kamikaze.transform).transform;
		Go("Sensor", kamikaze.transform, typeof(BoxCollider2D), typeof(SFCollisionNotifier));
		Go("Sound", kamikaze.transform, typeof(AudioSource));
		Host.Step();
		return kamikaze.gameObject;
	}

	static GameObject Bomb(Vector3 at)
	{
		// A radius of 5 sets which objects the test expects one blast to reach, and InjureEnemies
		// lets that blast hit enemies as well as the goo.
		SFBomb bomb = Add<SFBomb>("Bomb", at);
		bomb.ExplosionRadius = 5f;
		bomb.InjureEnemies = true;
		bomb.explosion = Go("Explosion", null).transform;
		return bomb.gameObject;
	}

	[Fact]
	public void C8_ExplodingEnemies()
	{
		// The kamikaze at x 3 senses the goo, does no harm during the first second, and by 2.2 s
		// has exploded, costing one health point and dying itself. The bomb at x 2 lies within its
		// radius of 5 of the goo at x 0. It explodes through an animation event and is destroyed
		// on the next step, costing a second point.
		MakeGoo(Vector3.zero);
		int health = Goo.Health;
		GameObject near = MakeKamikaze(new Vector3(3, 0, 0));
		Host.Trigger2D(near.transform.Find("Sensor").gameObject, Tentacle, true);
		Host.RunSeconds(1f);
		Assert.Equal(health, Goo.Health);
		Host.RunSeconds(1.2f);
		Assert.Equal(health - 1, Goo.Health);
		Assert.True(near.GetComponent<SFEnemy>().dead);

		Host.RunSeconds(2f);
		GameObject bomb = Bomb(new Vector3(2, 0, 0));
		Host.SendAnimationEvent(bomb, "Explode");
		Host.Step();
		Assert.False(bomb);
		Assert.Equal(health - 2, Goo.Health);

		// A far bomb hurts only the kamikaze beside it, which explodes far off too.
		Host.RunSeconds(2f);
		// The bomb at x 20 reaches the kamikaze at x 22, since 2 is less than 5, but not the goo
		// 20 units away. The kamikaze's own explosion 2.2 s later also leaves the goo at health -
		// 2.
		GameObject far = MakeKamikaze(new Vector3(22, 0, 0));
		Host.SendAnimationEvent(Bomb(new Vector3(20, 0, 0)), "Explode");
		Assert.True(far.GetComponent<SFEnemy>().dead);
		Host.RunSeconds(2.2f);
		Assert.False(far.GetComponent<SFKamikazee>().bomb);
		Assert.Equal(health - 2, Goo.Health);
	}

	[Fact]
	public void C8_HangerAndHoover()
	{
		// The hanger starts at y 5 with a distance of 3, so by 0.6 s it is attacking with its line
		// shown at y 1.8 to 2, about 5 - 3. By 2.8 s it is back at exactly y 5 with the line
		// hidden.
		MakeGoo(Vector3.zero);
		SFHanger hanger = Add<SFHanger>("Hanger", new Vector3(-2, 5, 0), typeof(Animator), typeof(Rigidbody2D), typeof(SFCrawler), typeof(SFEnemy), typeof(LineRenderer));
		hanger.anim = hanger.GetComponent<Animator>();
		hanger.rig = hanger.GetComponent<Rigidbody2D>();
		hanger.crawler = hanger.GetComponent<SFCrawler>();
		hanger.enemy = hanger.GetComponent<SFEnemy>();
		hanger.lineren = hanger.GetComponent<LineRenderer>();
		hanger.distance = 3f;
		hanger.speed = 6f;
		Host.RunSeconds(0.6f);
		Assert.True(hanger.anim.GetBool("Attack") && hanger.lineren.enabled);
		Assert.InRange(hanger.transform.position.y, 1.8f, 2f);
		Host.RunSeconds(2.2f);
		Assert.True(hanger.transform.position.y == 5f && !hanger.lineren.enabled);

		// A hoover walking left pulls the goo in front of it while it attacks.
		SFHoover hoover = Add<SFHoover>("Hoover", new Vector3(4, 0, 0), typeof(Animator), typeof(SFEnemy), typeof(SFCrawler), typeof(AudioSource));
		hoover.GetComponent<SFCrawler>().Direction = -1f;
		BoxCollider2D mouth = Go("Mouth", hoover.transform, typeof(BoxCollider2D), typeof(SFCollisionNotifier), typeof(AreaEffector2D)).GetComponent<BoxCollider2D>();
		// A width of 8 and an offset of -4 put the mouth on the hoover's left, from x -4 to x 4 in
		// world space, which covers the goo at x 0. By 0.5 s the tentacle has been moved to x 2 to
		// 3, toward the hoover. The effector is off again by 3.1 s.
		mouth.size = new Vector2(8, 2);
		mouth.offset = new Vector2(-4, 0);
		hoover.HooverEffector = mouth.GetComponent<AreaEffector2D>();
		hoover.HooverEffector.forceMagnitude = -20f;
		hoover.AudSource = hoover.GetComponent<AudioSource>();
		Host.Step();
		Host.Trigger2D(mouth.gameObject, Tentacle, true);
		Host.RunSeconds(0.5f);
		Assert.True(hoover.GetComponent<Animator>().GetBool("IsAttacking"));
		Assert.InRange(Tentacle.transform.position.x, 2f, 3f);
		Host.RunSeconds(2.6f);
		Assert.False(hoover.HooverEffector.enabled);
	}

	[Fact]
	public void Enemy_DiesOnceAndStopsHurting()
	{
		// With hp 2 the first hit does not kill, and the second does. The third hit lands on a
		// dead enemy, and OnDeath must still have fired only once. After death the collider is
		// off, and a trigger from it leaves the goo's health unchanged.
		MakeGoo(Vector3.zero);
		SFEnemy enemy = Go("Crawler", null, typeof(BoxCollider2D)).AddComponent<SFEnemy>();
		enemy.hp = 2;
		int deaths = 0;
		enemy.OnDeath += delegate { deaths++; };
		Host.Collision2D(enemy.gameObject, Tentacle.gameObject, true);
		Assert.False(enemy.dead);
		Host.Collision2D(enemy.gameObject, Tentacle.gameObject, true);
		Host.Collision2D(enemy.gameObject, Tentacle.gameObject, true);
		Assert.True(enemy.dead);
		Assert.Equal(1, deaths);
		Assert.False(enemy.GetComponent<Collider2D>().enabled);
		int health = Goo.Health;
		Host.Trigger2D(enemy.gameObject, Tentacle, true);
		Assert.Equal(health, Goo.Health);
	}

	[Fact]
	public void C9_LeverTurnsItsTarget()
	{
		// Host.Step lets the lever pick up its notifier and targets before any contact is
		// simulated.
		MakeGoo(Vector3.zero);
		GameObject gate = Go("Gate", null, typeof(Rigidbody2D), typeof(SFButtonTriggerTarget), typeof(SFRotator));
		SFLever lever = Add<SFLever>("Lever", Vector3.zero, typeof(Animator));
		lever.anim = lever.GetComponent<Animator>();
		Rigidbody2D handle = lever.lever = Go("Handle", lever.transform, typeof(Rigidbody2D), typeof(BoxCollider2D)).GetComponent<Rigidbody2D>();
		lever.notifier = handle.gameObject.AddComponent<SFCollisionNotifier>();
		lever.TriggerTargets = new[] { gate.GetComponent<SFButtonTriggerTarget>() };
		Host.Step();

		// The goo leans on the handle's top and pushes it over; it springs back upright.
		Host.Collision2D(handle.gameObject, Tentacle.gameObject, true);
		// The push is applied one unit above the handle's position, so it turns the handle rather
		// than only shifting it. RunUntil allows up to 20 tries for OnPressed. Once released, the
		// gate is expected at 45 degrees by 0.6 s, and the handle back within 4 degrees of upright
		// 2 s later.
		Assert.True(Host.RunUntil(() => { Host.Push(handle, new Vector2(-200, 0), handle.transform.position + Vector3.up); return lever.anim.GetBool("OnPressed"); }, 20));
		Host.Collision2D(handle.gameObject, Tentacle.gameObject, false);
		Host.RunSeconds(0.6f);
		Assert.Equal(45f, gate.GetComponent<Rigidbody2D>().rotation, 2);
		Host.RunSeconds(2f);
		Assert.InRange(handle.rotation, -4f, 4f);
	}

	[Fact]
	public void C9_ValveAndBreakable()
	{
		GameObject steam = Go("Steam", null);
		steam.SetActive(false);
		SFValve valve = Add<SFValve>("Valve", Vector3.zero, typeof(Rigidbody2D));
		valve.GameObjects = new[] { steam };
		ParticleSystem jet = Go("Jet", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		valve.ParticleSystems = new[] { jet };
		SFBreakable plank = Add<SFBreakable>("Plank", Vector3.zero, typeof(Rigidbody2D), typeof(Joint2D));
		GameObject board = Go("Board", plank.transform);
		Joint2D joint = plank.BreakableJoint = plank.GetComponent<Joint2D>();
		Host.Step();
		Assert.False(jet.enableEmission);

		// The goo turns the wheel, and lands on the plank's end.
		Host.Push(valve.GetComponent<Rigidbody2D>(), new Vector2(0, 30), new Vector2(1, 0));
		Host.Push(plank.GetComponent<Rigidbody2D>(), new Vector2(0, -30), new Vector2(2, 0));
		Host.RunSeconds(0.5f);
		Assert.True(jet.enableEmission && steam.activeSelf && joint.enabled);
		Host.RunSeconds(0.5f);
		Assert.False(joint.enabled);
		Assert.Equal(10, board.layer);
		Host.RunSeconds(2f);
		Assert.False(plank);
	}

	SFHealthBar MakeBossHud(string achievement)
	{
		// The HUD and the achievements root are each built inactive and activated only after every
		// field is set, so their components wake with a full setup. GooglePlayId is "gpg_" plus
		// the name, which is the key the boss tests read back. MakeGoo runs last, with the goo at
		// y 5.
		GameObject hudGo = Go("HUD", null, typeof(RectTransform), typeof(Canvas));
		hudGo.SetActive(false);
		SFHUD hud = hudGo.AddComponent<SFHUD>();
		hud.PauseMenu = Go("PauseMenu", hudGo.transform, typeof(RectTransform));
		hud.LeftButton = Button("Left", hudGo);
		hud.RightButton = Button("Right", hudGo);
		hud.JumpButton = Button("Jump", hudGo);
		hud.SmashButton = Button("Smash", hudGo);
		hud.VirtualPadLeft = Go("Pad", hudGo.transform, typeof(RectTransform), typeof(SFVirtualPad)).GetComponent<SFVirtualPad>();
		hud.ControlsMenuWindow = Go("Controls", hudGo.transform, typeof(RectTransform)).AddComponent<SFControlsMenu>();
		hud.ControlsMenuWindow.gameObject.SetActive(false);
		hud.PauseImage = Go("PauseImage", hudGo.transform);
		hud.TimeText = Go("Time", hudGo.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		hud.CollectibleText = Go("Blobs", hudGo.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		hud.NumberOfTurnsText = Go("Turns", hudGo.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		hud.ControllerGameObject = Go("Controller", hudGo.transform);
		hud.ControllerGameObject.SetActive(false);
		GameObject barGo = Go("Bar", hudGo.transform, typeof(RectTransform), typeof(Slider), typeof(Image));
		hud.HealthBar = barGo.AddComponent<SFHealthBar>();
		hud.HealthBar.HealthSlider = barGo.GetComponent<Slider>();
		hud.HealthBar.HealthImage = barGo.GetComponent<Image>();
		hudGo.SetActive(true);
		GameObject achievements = Go("Achievements", null);
		achievements.SetActive(false);
		achievements.AddComponent<SFPlatformAchievementsManager>();
		SFPlatformAchievement boss = Go(achievement, achievements.transform).AddComponent<SFPlatformAchievement>();
		boss.AchievementId = achievement;
		boss.GooglePlayId = "gpg_" + achievement;
		achievements.SetActive(true);
		MakeGoo(new Vector3(0, 5, 0));
		return hud.HealthBar;
	}

	[Fact]
	public void C10_BossFight()
	{
		GameObject barGo = MakeBossHud("Boss1").gameObject;
		SFHealthBar bar = barGo.GetComponent<SFHealthBar>();
		// boss_hp 3 appears as a slider value of 3 once the boss has had a step. A hit before
		// SetVulnerable changes nothing. After it, one hit brings the slider to 2, and two more
		// kill the boss. The kill reports FinishedChapter1, sets the Boss1 achievement to 100, and
		// hides the bar by 3.1 s.
		SFBoss1 boss = Add<SFBoss1>("Boss", Vector3.zero, typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SFEnemy));
		GameObject bossGo = boss.gameObject;
		bossGo.GetComponent<SFEnemy>().boss_hp = 3;
		boss.anim = bossGo.GetComponent<Animator>();
		boss.rig = bossGo.GetComponent<Rigidbody2D>();
		boss.gfx = Go("Gfx", bossGo.transform).transform;
		boss.enemy_parts = Go("Parts", null).transform;
		Host.Step();
		Assert.True(barGo.activeSelf);
		Assert.Equal(3f, bar.HealthSlider.value);

		// Only a vulnerable boss loses health to the goo's hits.
		Host.Collision2D(bossGo, Tentacle.gameObject, true);
		Host.Step();
		Assert.Equal(3, bossGo.GetComponent<SFEnemy>().boss_hp);
		boss.SetVulnerable(1);
		Host.Collision2D(bossGo, Tentacle.gameObject, true);
		Host.RunSeconds(1f);
		Assert.Equal(2f, bar.HealthSlider.value);
		Assert.True(boss.anim.GetBool("get_hit"));

		Host.Collision2D(bossGo, Tentacle.gameObject, true);
		Host.Collision2D(bossGo, Tentacle.gameObject, true);
		Host.Step();
		Assert.True(bossGo.GetComponent<SFEnemy>().dead);
		Assert.Contains("FinishedChapter1", AppMetrica.Instance.Events);
		Assert.Equal(100.0, GooglePlayGames.PlayGamesPlatform.Instance.Achievements["gpg_Boss1"]);
		Host.RunSeconds(3.1f);
		Assert.False(barGo.activeSelf);
	}

	[Fact]
	public void C10_Boss2Fight()
	{
		SFHealthBar bar = MakeBossHud("Boss2");
		SFBoss2 boss = Add<SFBoss2>("Boss2", Vector3.zero, typeof(Animator));
		boss.anim = boss.GetComponent<Animator>();
		GameObject head = Go("Head", boss.transform, typeof(BoxCollider2D), typeof(SFCollisionNotifier));
		boss.notifier = head.GetComponent<SFCollisionNotifier>();
		// Health 2 is shown as 2. At 2 s a rock's hit is ignored, and of the goo's two hits only
		// one counts, leaving 1. The next hit at 4.1 s, more than 2 s after the counted one, kills
		// the boss. The later hit at 6.2 s leaves TEST_HEALTH at 0, and the bar is hidden by 10.2
		// s.
		boss.TEST_HEALTH = 2f;
		Host.Step();
		Assert.Equal(2f, bar.HealthSlider.value);

		// The goo's hits on the head count once in 2 seconds; a rock's do not.
		Host.RunSeconds(2f);
		Host.Collision2D(head, Go("Rock", null, typeof(BoxCollider2D)), true);
		Host.Collision2D(head, Tentacle.gameObject, true);
		Host.Collision2D(head, Tentacle.gameObject, true);
		Host.RunSeconds(1f);
		Assert.Equal(1f, bar.HealthSlider.value);
		Assert.True(boss.anim.GetBool("OnHit"));
		Host.RunSeconds(1.1f);
		Host.Collision2D(head, Tentacle.gameObject, true);
		Host.Step();
		Assert.True(boss.anim.GetBool("OnDeath"));
		Assert.Contains("FinishedChapter2", AppMetrica.Instance.Events);
		Assert.Equal(100.0, GooglePlayGames.PlayGamesPlatform.Instance.Achievements["gpg_Boss2"]);
		// Hits during the death delay no longer count.
		Host.RunSeconds(2.1f);
		Host.Collision2D(head, Tentacle.gameObject, true);
		Assert.Equal(0f, boss.TEST_HEALTH);
		Host.RunSeconds(4f);
		Assert.False(bar.gameObject.activeSelf);
	}

	[Fact]
	public void C11_Water()
	{
		MakeCamera();
		GameObject waterGo = Go("Water", null, typeof(BoxCollider2D));
		// A 20 by 5 box offset by (10, -2.5) spans x 0 to 20 and y -5 to 0, so the surface is at y
		// 0. The goo at (5, 0.1) starts just above it, and the water's mesh is expected to have 30
		// vertices.
		waterGo.GetComponent<BoxCollider2D>().size = new Vector2(20, 5);
		waterGo.GetComponent<BoxCollider2D>().offset = new Vector2(10, -2.5f);
		SFWater water = waterGo.AddComponent<SFWater>();
		water.SplashEffect = Go("Splash", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		water.SurfaceSplashEffect = Go("Surface", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		MakeGoo(new Vector3(5, 0.1f, 0));
		Host.RunSeconds(1f);
		// The downward speed is set just before the trigger enter, so the splash sees a falling
		// goo. The test expects 25 splash particles and one surface particle, and a trigger stay
		// must not emit another surface particle.
		Tentacle.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -20);
		Mesh mesh = waterGo.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(30, mesh.vertices.Length);

		Host.Trigger2D(waterGo, Tentacle, true);
		Assert.True(Tentacle.GetComponent<SFTentacle>().InWater);
		Assert.Equal(25, water.SplashEffect.particleCount);
		Assert.Equal(1, water.SurfaceSplashEffect.particleCount);
		Host.TriggerStay2D(waterGo, Tentacle);
		Assert.Equal(1, water.SurfaceSplashEffect.particleCount);
		Host.RunSeconds(0.5f);
		Host.Trigger2D(waterGo, Tentacle, false);
		Assert.False(Tentacle.GetComponent<SFTentacle>().InWater);
	}

	[Fact]
	public void Water_RipplesDieDown()
	{
		MakeCamera();
		GameObject waterGo = Go("Water", null, typeof(BoxCollider2D));
		waterGo.GetComponent<BoxCollider2D>().size = new Vector2(20, 5);
		SFWater water = waterGo.AddComponent<SFWater>();
		// With WaveScale 0 only the splash can move the mesh. The first ten vertices must move by
		// more than one unit after 1 s and all settle below 0.1 within the next 8 s.
		water.WaveScale = 0f;
		MakeGoo(new Vector3(0, 0.1f, 0));
		Tentacle.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -20);
		Host.Trigger2D(waterGo, Tentacle, true);
		Host.RunSeconds(1f);
		Mesh mesh = waterGo.GetComponent<MeshFilter>().sharedMesh;
		float moving = 0;
		for (int i = 0; i < 10; i++) moving = Mathf.Max(moving, Mathf.Abs(mesh.vertices[i].y));
		Assert.True(moving > 1f);
		Host.RunSeconds(8f);
		for (int i = 0; i < 10; i++) Assert.True(Mathf.Abs(mesh.vertices[i].y) < 0.1f);
	}

	[Fact]
	public void C14_SceneryAndZones()
	{
		Camera cam = MakeCamera();
		SFPostProccessing post = cam.gameObject.AddComponent<SFPostProccessing>();
		MakeGoo(Vector3.zero);
		GameObject zoneGo = Go("Zone", null);
		// The zone is built inactive so its values are set before it wakes. After one step the
		// camera's post settings have taken max_depth 20 from it. The test then resets them and
		// enters the zone. After 1 s depth is between 14 and 16, partway from 10 toward 20, and by
		// 2.1 s noise has reached 1.
		zoneGo.SetActive(false);
		SFPostSettings zone = zoneGo.AddComponent<SFPostSettings>();
		zone.max_depth = 20f;
		zone.noise_amount = 1f;
		zoneGo.SetActive(true);
		Host.Step();
		Assert.Equal(20f, post.max_depth);
		post.max_depth = 10f;
		post.noise_amount = 0f;
		Host.Trigger2D(zoneGo, Tentacle, true);
		SFAmbientSettings ambient = Make<SFAmbientSettings>();
		ambient.ambient_color = Color.white;
		Host.Trigger2D(ambient.gameObject, Tentacle, true);
		SFUVScroller scroller = Make<SFUVScroller>();
		scroller.Materials = new[] { new Material(Shader.Find("Standard")) };
		scroller.USpeed = 0.5f;
		Host.RunSeconds(1f);
		Assert.InRange(post.max_depth, 14f, 16f);
		// The scroller's U offset is expected to equal elapsed time times USpeed 0.5.
		Assert.Equal(Time.time * 0.5f, scroller.Materials[0].GetTextureOffset("_MainTex").x);
		Host.RunSeconds(1.1f);
		Assert.Equal(1f, post.noise_amount);
		Assert.Equal(Color.white, RenderSettings.ambientLight);

		spin spinner = Make<spin>();
		spinner.speed = 90f;
		spinner.ChangeTimer = 1f;
		SFInheritRotation follower = Make<SFInheritRotation>();
		follower.SourceTransform = spinner.transform;
		// At 90 per second the spinner is near 45 degrees after 0.5 s, and the follower near 315,
		// the same angle mirrored. With ChangeTimer 1 the spin has reversed by 2 s.
		Host.RunSeconds(0.5f);
		Assert.InRange(spinner.transform.eulerAngles.z, 43f, 47f);
		Assert.InRange(follower.transform.eulerAngles.z, 313f, 317f);
		Host.RunSeconds(1.5f);
		Assert.True(spinner.speed < 0);
	}

	[Fact]
	public void C14_SceneryComponents()
	{
		Camera cam = MakeCamera();
		cam.orthographic = true;
		SFParallax parallax = Make<SFParallax>();
		parallax.MainCamera = cam;
		// The backdrop sprite is 400 by 1 pixels, created from a blank texture.
		Make<SpriteRenderer>("Backdrop", parallax.transform).sprite = Sprite.Create(new Texture2D(400, 1), new Rect(0, 0, 400, 1), Vector2.zero);
		SFBlobGlow glow = Make<SFBlobGlow>();
		glow.Renderer = Make<SkinnedMeshRenderer>();
		glow.Renderer.sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.6f, 0, 0), new Vector3(0.6f, 0, 0) } };
		glow.CenterObject = Go("Center", null).transform;
		glow.CenterObject.position = new Vector3(1, 2, 0);
		SFRandomAnimatorSpeed weed = Add<SFRandomAnimatorSpeed>("Weed", Vector3.zero, typeof(Animator));
		weed.minSpeed = 2f;
		weed.maxSpeed = 3f;
		SFRandomPitch pitch = Add<SFRandomPitch>("Drip", Vector3.zero, typeof(AudioSource));
		pitch.aud = pitch.GetComponent<AudioSource>();
		pitch.min_max = new Vector2(2, 3);
		Image image = Make<Image>();
		image.gameObject.AddComponent<SFPitch>().pitch_object = glow.CenterObject;
		SFOpenGlRenderer gl = cam.gameObject.AddComponent<SFOpenGlRenderer>();
		gl.LineMaterial = new Material(Shader.Find("Lines"));
		string drawn = "";
		gl.OnDrawWorldAction = () => drawn += "world ";
		gl.OnDrawViewportAction = () => drawn += "viewport";
		GameObject standalone = Go("Standalone", null, typeof(SFStandaloneOnly)), fade = Go("Fade", null, typeof(Light), typeof(SFStandaloneFadeLight));
		// Markers with no behaviour of their own.
		Go("Markers", null, typeof(SFGlowEffect), typeof(SFAttachedLight), typeof(SFAttenuation), typeof(SFMobileOnly), typeof(SFMobileOnlyHUD), typeof(SFPCMaterialsShaderReplacer));
		Host.Step();

		// Half the visible width of an orthographic camera is orthographicSize times aspect. The
		// parallax layer starts one half-width to the left. After the camera moves 50 units right
		// it is expected one unit further left.
		float half = cam.orthographicSize * cam.aspect;
		Assert.Equal(-half, parallax.transform.localPosition.x, 3);
		cam.transform.position = new Vector3(50, 0, -10);
		Host.Step();
		Assert.Equal(-half - 1f, parallax.transform.localPosition.x, 3);
		Assert.Equal(new Vector3(1, 2, 0), glow.transform.position);
		Assert.Equal(2.5f, glow.transform.localScale.x, 3);
		Assert.InRange(weed.GetComponent<Animator>().speed, 2f, 3f);
		Assert.InRange(pitch.aud.pitch, 2f, 3f);
		Assert.True(image.material.HasProperty("_PitchPos"));
		// Rendering must call the world action before the viewport one, which is why drawn ends as
		// "world viewport".
		cam.Render();
		Assert.Equal("world viewport", drawn);
		Assert.False(standalone.activeSelf || fade.activeSelf);
	}

	[Fact]
	public void J1_Pong()
	{
		// After one step the pong object is expected to have four line renderers. Over 600 steps
		// the ball stays inside the square from 1 to 9 and gets within half a unit of both sides.
		SFPongTest pong = Make<SFPongTest>();
		pong.ballTransform = Go("Ball", null).transform;
		Host.Step();
		Assert.Equal(4, pong.GetComponentsInChildren<LineRenderer>().Length);
		float minX = 5, maxX = 5;
		for (int i = 0; i < 600; i++)
		{
			Host.Step();
			Vector3 p = pong.ballTransform.position;
			Assert.InRange(p.x, 0.99f, 9.01f);
			Assert.InRange(p.y, 0.99f, 9.01f);
			minX = Mathf.Min(minX, p.x);
			maxX = Mathf.Max(maxX, p.x);
		}
		Assert.True(maxX > 8.5f && minX < 1.5f);
	}

	[Fact]
	public void Pong_LineCrossingsAndBounce()
	{
		// The segment from (-1, 5) to (3, 5) meets the wall x = 0 one unit into its four-unit
		// length, so t is 0.25. At y 11 it passes above the wall's end at y 10 and misses. The
		// ball at (1, 5) moving (-3, 2) reaches the wall within the one-second step, and only its
		// x velocity flips, to 3.
		SFPongLine wall = new SFPongLine { P1 = new SFPongVec(0, 0), P2 = new SFPongVec(0, 10) };
		float t = 0;
		Assert.True(new SFPongLine { P1 = new SFPongVec(-1, 5), P2 = new SFPongVec(3, 5) }.Intersect(wall, ref t));
		Assert.Equal(0.25f, t);
		Assert.False(new SFPongLine { P1 = new SFPongVec(-1, 11), P2 = new SFPongVec(3, 11) }.Intersect(wall, ref t));
		SFPongSimulator sim = new SFPongSimulator { BallPos = new SFPongVec(1, 5), BallVelocity = new SFPongVec(-3, 2) };
		sim.Lines.Add(wall);
		sim.UpdatePhysics(1f);
		Assert.Equal(3f, sim.BallVelocity.X, 3);
		Assert.Equal(2f, sim.BallVelocity.Y, 3);
	}

	[Fact]
	public void J2_TestBall()
	{
		// Space pressed in the air does not lift the ball. With Space still held, a ground contact
		// gives an upward speed of 3.5. Holding D for 1 s brings the x speed to between 2 and 3.
		// The camera then sits 0.2 left of and 1 below the ball.
		Camera cam = MakeCamera();
		SFBall ball = Go("Ball", null, typeof(Rigidbody2D), typeof(BoxCollider2D)).AddComponent<SFBall>();
		ball.MainCamera = cam;
		Host.PressKey(KeyCode.Space);
		Host.Step();
		Assert.Equal(0f, ball.GetComponent<Rigidbody2D>().velocity.y);
		Host.Collision2D(ball.gameObject, Go("Ground", null, typeof(BoxCollider2D)), true);
		Host.Step();
		Assert.Equal(3.5f, ball.GetComponent<Rigidbody2D>().velocity.y);
		Host.ReleaseKey(KeyCode.Space);
		Host.PressKey(KeyCode.D);
		Host.RunSeconds(1f);
		Assert.InRange(ball.GetComponent<Rigidbody2D>().velocity.x, 2f, 3f);

		// The ball has rolled and risen; the camera keeps it inside its dead zone.
		Vector3 at = ball.transform.position;
		Assert.True(at.x > 1f && at.y > 3f);
		Assert.Equal(at.x - 0.2f, cam.transform.position.x, 3);
		Assert.Equal(at.y - 1f, cam.transform.position.y, 3);
	}
}
