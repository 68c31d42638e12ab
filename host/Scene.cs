// Unity's part, in code: the blank objects that the game's scene and prefabs would hold, with the
// real components on them, named as the code looks them up. No art: textures and sounds are blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scene
{
	// Window of each field-name prefix, so a window shows the items that belong to it.
	static readonly string[][] windowOfPrefix = {
		new[] { "loginWindow_", "WindowLogin" }, new[] { "btn_mainmenu_sound", "settingsButtonsContainer" },
		new[] { "btn_mainmenu_vibrate", "settingsButtonsContainer" }, new[] { "btn_mainmenu_logout", "settingsButtonsContainer" },
		new[] { "btn_mainmenu_", "WindowMainMenu" },
		new[] { "user_", "WindowMainMenu" }, new[] { "pro_pic", "WindowMainMenu" },
		new[] { "settingsButtonsContainer", "WindowMainMenu" },
		new[] { "btn_gametable_", "WindowHoldemTables" }, new[] { "template", "WindowHoldemTables" },
		new[] { "scrollArea", "WindowHoldemTables" }, new[] { "btn_frndtable_", "WindowFriendsPlaying" },
		new[] { "f_", "WindowFriendsPlaying" }, new[] { "udv_", "windowUserDataViewr" },
		new[] { "fbLoginMsg_", "WindowLoginWithFBMsgBox" }, new[] { "gotChips_", "WindowGotChipsMsg" },
		new[] { "buyMore_", "WindowBuyMore" }, new[] { "playWithFrnds_", "WindowPlayWithFriends" },
		new[] { "playwithFrnds_", "WindowPlayWithFriends" }, new[] { "version_", "WindowVersionMisMatch" },
		new[] { "of_invitation", "WindowFriendsInvitation" }, new[] { "of_", "WindowOnlineFriends" },
		new[] { "buyin_", "WindowBuyIn" }, new[] { "holdem_", "WindowHoldem" },
		new[] { "pingMsg", "WindowPingMsgSend" }, new[] { "seats_", "WindowGameTable" },
		new[] { "gameTableMsg", "WindowGameTable" }, new[] { "to_lobbyBtn", "WindowGameTable" },
		new[] { "standUp_Btn", "backMenuPanel" }, new[] { "backMenu_closeBtn", "backMenuPanel" }, new[] { "backMenu", "WindowGameTable" },
		new[] { "chatBtn", "WindowGameTable" }, new[] { "totalpot_text", "WindowGameTable" }, new[] { "flopCards", "WindowGameTable" },
		new[] { "card1", "cardGroup" }, new[] { "card2", "cardGroup" }, new[] { "cardGroup", "WindowGameTable" },
		new[] { "countDownText", "countDownSlide" }, new[] { "inviteBtn", "WindowGameTable" }, new[] { "ct_box_", "controllBox" }, new[] { "ofct_box_", "ofct_box" },
	};

	// A row of the table lists (all tables, friends' tables).
	static readonly string[] tableRow = { "RoomName:tk2dTextMesh", "Players:tk2dTextMesh", "Blind:tk2dTextMesh", "MinMax:tk2dTextMesh",
		"JoinButton:tk2dUIItem,Collider,JoinButtonEventListener" };

	// Children that the code finds by name under an object of the scene.
	static readonly Dictionary<string, string[]> childrenOf = new Dictionary<string, string[]> {
		{ "winnerPack", new[] { "winner", "NewParticle" } },
		{ "totalpot_text", new[] { "bg:tk2dSprite", "bg/Sprite2:tk2dSprite" } },
		{ "Seat", new[] { "Sit Button:tk2dUIItem,Collider,SitButtonEventListener", "ChipPositionPointer", "ChipPositionPointer/C2P", "DealerPositionPointer:Renderer" } },
		{ "template", tableRow }, { "f_template", tableRow },
		{ "playwithFrnds_OnF_Template", new[] { "ProPic:Renderer", "Name:tk2dTextMesh", "JoinButton:tk2dUIItem,Collider,JoinFrndRoomBtnEventListener", "JoinButton/ButtonGraphic:tk2dSlicedSprite", "JoinButton/ButtonGraphic/Text:tk2dTextMesh" } },
		{ "playwithFrnds_OffF_Template", new[] { "ProPic:Renderer", "Name:tk2dTextMesh", "PingButton:tk2dUIItem,Collider,PingButtonEventListener" } },
		{ "of_template", new[] { "ProPic:Renderer", "Name:tk2dTextMesh", "InviteButton:tk2dUIItem,Collider,InviteButtonEventListener" } },
		{ "PlayerProfile", new[] { "Timer", "Timer/ProgressBars:RectProgressBar", "Timer/ProgressBars/Bar", "C2P:tk2dTextMesh", "C2P/Sprite1:tk2dSprite",
			"c1:tk2dSprite", "c2:tk2dSprite", "Noti:tk2dSprite", "NotiDescrip:tk2dTextMesh", "N and B:tk2dTextMesh", "Picture:Renderer", "Dealer" } },
		{ "udv_bestCard", new[] { "card (0):tk2dSlicedSprite", "card (1):tk2dSlicedSprite", "card (2):tk2dSlicedSprite", "card (3):tk2dSlicedSprite", "card (4):tk2dSlicedSprite" } },
	};

	// Components that the code gets from a scene object itself.
	static readonly Dictionary<string, string[]> componentsOf = new Dictionary<string, string[]> {
		{ "pro_pic", new[] { "Renderer" } }, { "flopCards", new[] { "tk2dSprite" } },
		{ "of_invitation_joinBtn", new[] { "JoinButtonEventListener" } },
		{ "PlayerProfile", new[] { "tk2dUIItem", "Collider", "UserDataViewer" } },
	};

	// The prefabs that the code instantiates, by field: kept under an inactive object, as assets
	// that never wake, and named so that a copy is "PlayerProfile(Clone)".
	static readonly Dictionary<string, string> prefabOf = new Dictionary<string, string> {
		{ "playerTemplate", "PlayerProfile" }, { "dummyseat", "DummySeat" },
	};

	// Numbers that the scene sets on the components: the sprite ids of the settings buttons.
	static readonly Dictionary<string, int> numberOf = new Dictionary<string, int> {
		{ "id_soundon_normal", 11 }, { "id_soundon_hover", 12 }, { "id_soundoff_normal", 13 }, { "id_soundoff_hover", 14 },
		{ "id_vibrateon_normal", 21 }, { "id_vibrateon_hover", 22 }, { "id_vibrateoff_normal", 23 }, { "id_vibrateoff_hover", 24 },
	};

	// Objects that the scene holds inactive until the code shows them.
	static readonly string[] hidden = { "settingsButtonsContainer", "controllBox", "ofct_box", "countDownSlide", "noNetText", "backMenuPanel",
		"Timer", "C2P", "c1", "c2", "Noti", "NotiDescrip", "Dealer" };

	static readonly Dictionary<string, int> arrayLength = new Dictionary<string, int> {
		{ "seats_9", 9 }, { "seats_5", 5 }, { "flopCards", 5 }, { "sitButtonTexture", 9 },
	};

	static readonly Dictionary<string, GameObject> byName = new Dictionary<string, GameObject>();

	// Builds the game's scene and wakes it: managers first, FBManager last, since its Awake starts
	// the sign-in at once.
	public static void BuildGame()
	{
		Engine.loading = true;
		byName.Clear();
		GameObject root = Make("Main", null);
		foreach (Type t in new[] { typeof(GUIManager), typeof(ConnectionJob), typeof(AudioManager), typeof(App42Manager),
			typeof(AppWarpManager), typeof(PokerManager), typeof(EventManager), typeof(PushSample), typeof(SynchronizedImageLoader),
			typeof(NoInternet), typeof(unibillpoker), typeof(FBManager) })
		{
			GameObject g = Make(t.Name, root.transform);
			if (t == typeof(AudioManager)) g.AddComponent<AudioSource>();
			Fill(g.AddComponent(t));
		}
		// The screen helpers: the screen follows the device; the main menu's profile and settings
		// buttons keep to the top corners.
		root.AddComponent<ScreenRotation>();
		Camera cam = Make("Main Camera", null).AddComponent<Camera>();
		Anchor("btn_mainmenu_userInfoBtn", ScreenAnchorPosition.AnchorPosition.TopLeft, cam);
		Anchor("btn_mainmenu_settings", ScreenAnchorPosition.AnchorPosition.TopRight, cam);
		// The seats lie in a row from x = 1; the player's own seat is turned to the first place.
		byName["usersit_table5"].transform.position = byName["usersit_table9"].transform.position = new Vector3(1, 0, 0);
		Engine.Load();
	}

	static void Anchor(string name, ScreenAnchorPosition.AnchorPosition corner, Camera cam)
	{
		ScreenAnchorPosition a = byName[name].AddComponent<ScreenAnchorPosition>();
		a.anchorPosition = corner;
		a.cam = cam;
		byName[name].AddComponent<ShownTransform>();
	}

	static GameObject Make(string name, Transform parent)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent, false);
		if (name.StartsWith("Window") || name.StartsWith("window") || (name.Contains("emplate") && !name.EndsWith("_container")) || Array.IndexOf(hidden, name) >= 0)
			g.SetActive(false);
		byName[name] = g;
		return g;
	}

	static Transform ParentFor(string field, Component owner)
	{
		foreach (string[] p in windowOfPrefix)
			if (field.StartsWith(p[0]) && field != p[1])
			{
				GameObject w;
				if (!byName.TryGetValue(p[1], out w)) w = Make(p[1], ParentFor(p[1], owner));
				return w.transform;
			}
		return owner.transform;
	}

	// Sets every empty serialized field of a component to a blank object named as the field.
	static void Fill(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			int number;
			if (numberOf.TryGetValue(f.Name, out number)) f.SetValue(c, number);
			if (f.DeclaringType.Namespace == "UnityEngine" || f.GetValue(c) != null) continue;
			Type t = f.FieldType;
			if (t.IsArray && IsSceneType(t.GetElementType()))
			{
				int n;
				arrayLength.TryGetValue(f.Name, out n);
				Array a = Array.CreateInstance(t.GetElementType(), n);
				Transform holder = ((GameObject)Object(f.Name, typeof(GameObject), ParentFor(f.Name, c))).transform;
				for (int i = 0; i < n; i++)
				{
					a.SetValue(Object(f.Name.StartsWith("seats") ? "Seat" + (i + 1) : f.Name + i, t.GetElementType(), holder, true), i);
					if (f.Name.StartsWith("seats")) holder.GetChild(i).localPosition = new Vector3(i + 1, 0, 0);
				}
				f.SetValue(c, a);
			}
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				f.SetValue(c, Activator.CreateInstance(t));
			else if (t == typeof(Texture) || t == typeof(AudioClip) || t == typeof(GUISkin))
			{
				UnityEngine.Object o = t == typeof(Texture) ? new Texture2D(2, 2) : (UnityEngine.Object)Activator.CreateInstance(t);
				o.name = f.Name;
				f.SetValue(c, o);
			}
			else if (IsSceneType(t))
				f.SetValue(c, Object(f.Name, t, ParentFor(f.Name, c)));
		}
	}

	static bool IsSceneType(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

	static object Object(string name, Type t, Transform parent, bool element = false)
	{
		GameObject g;
		string prefab;
		if (prefabOf.TryGetValue(name, out prefab))
		{
			name = prefab;
			if (!byName.ContainsKey("Prefabs"))
				Make("Prefabs", null).SetActive(false);
			parent = byName["Prefabs"].transform;
		}
		if (element || !byName.TryGetValue(name, out g))
		{
			g = Make(name, parent);
			if (t == typeof(tk2dUIItem))
			{
				g.AddComponent<Collider>();
				GameObject graphic = Make("ButtonGraphic", g.transform);
				graphic.AddComponent<tk2dSlicedSprite>();
				tk2dUIItem item = g.AddComponent<tk2dUIItem>();
				// The control box's buttons keep the sprite that ChangeButtonState gives them.
				if (!name.StartsWith("ct_box_")) graphic.AddComponent<ButtonHoverEffect>().uiItem = item;
			}
			string[] kids;
			if (childrenOf.TryGetValue(name.StartsWith("Seat") ? "Seat" : name, out kids))
				foreach (string k in kids)
				{
					string[] parts = k.Split(':');
					Transform p = g.transform;
					string[] path = parts[0].Split('/');
					for (int i = 0; i < path.Length - 1; i++) p = p.Find(path[i]);
					GameObject child = Make(path[path.Length - 1], p);
					if (parts.Length > 1)
						foreach (string type in parts[1].Split(','))
							child.AddComponent(FindType(type));
				}
			string[] own;
			if (componentsOf.TryGetValue(element ? name.TrimEnd("0123456789".ToCharArray()) : name, out own) && (element || !arrayLength.ContainsKey(name)))
				foreach (string type in own)
					g.AddComponent(FindType(type));
			if (name == "PlayerProfile")
			{
				// The turn timer's one bar, and the backs of the two cards.
				RectProgressBar timer = g.transform.Find("Timer").Find("ProgressBars").GetComponent<RectProgressBar>();
				timer.bars = new List<GameObject> { timer.transform.Find("Bar").gameObject };
				timer.pivotPoints = new List<PivotPoint> { PivotPoint.OnLeft };
				g.transform.Find("c1").GetComponent<tk2dSprite>().spriteId = g.transform.Find("c2").GetComponent<tk2dSprite>().spriteId = 52;
			}
		}
		if (t == typeof(GameObject)) return g;
		if (t == typeof(Transform)) return g.transform;
		Component existing = (Component)typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(t).Invoke(g, null);
		if (existing != null) return existing;
		Component added = g.AddComponent(t);
		Fill(added);
		return added;
	}

	static Type FindType(string name)
	{
		return typeof(GUIManager).Assembly.GetType(name) ?? typeof(GUIManager).Assembly.GetType("UnityEngine." + name);
	}
}
