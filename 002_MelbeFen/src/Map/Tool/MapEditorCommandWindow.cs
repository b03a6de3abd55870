using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MelbeFen.Basis;
using MelbeFen.ToolBase;

namespace MelbeFen.Map.Tool
{
	/// <summary>
	/// The editor's commands: the mode, the sprite that new tiles use (choose, add, delete), and
	/// loading and saving the map through Root's file dialogs.
	/// </summary>
	public class MapEditorCommandWindow : ToolWindow
	{
		private static readonly string[] cModeName = { "床", "タイル", "エリア" };

		public override string getName()
		{
			return "コマンド";
		}

		/// <summary>
		/// At the bottom right, clear of the detail window at the top left.
		/// </summary>
		private void Start()
		{
			this.initialize();
			mWindowRect.x = RootSystem.Camera.pixelWidth - 230;
			mWindowRect.y = RootSystem.Camera.pixelHeight - 200;
		}

		public override void calcWindow()
		{
			MapEditor editor = MapEditor.instance;
			TileMgr tile_mgr = MapMgr.instance.TileMgr;
			this.clearGUIRect_();
			Vector2 pos = new Vector2(10, 20);
			// モード
			for (int i = 0; i < cModeName.Length; ++i)
			{
				Rect rect = this.addGUIRect_(new Vector2(pos.x + 64 * i, pos.y), new Vector2(64, 20));
				bool is_current = (int)editor.CurrentEditMode == i;
				if (GUI.Toggle(rect, is_current, cModeName[i]) && !is_current)
				{
					editor.CurrentEditMode = (MapEditor.EditMode)i;
				}
			}
			pos.y += 24;
			// スプライト
			GUI.Label(this.addGUIRect_(pos, new Vector2(192, 20)), "スプライト");
			pos.y += 20;
			List<TileMgr.TileSpriteInfo> sprite_list = tile_mgr.getTileSpriteInfo();
			for (int i = 0; i < sprite_list.Count; ++i)
			{
				Rect rect = this.addGUIRect_(pos, new Vector2(192, 20));
				bool is_current = sprite_list[i].getPath() == editor.CurrentTilePath;
				if (GUI.Toggle(rect, is_current, Path.GetFileName(sprite_list[i].getPath())) && !is_current)
				{
					editor.selectSprite(i);
				}
				pos.y += 20;
			}
			if (GUI.Button(this.addGUIRect_(pos, new Vector2(96, 20)), "追加"))
			{
				foreach (string path in RootSystem.OpenLoadFileDialog("画像|*.png;*.spr"))
				{
					tile_mgr.addSprite(new TileMgr.TileSpriteInfo(toLocalPath_(path), 1, Vector2.zero));
				}
			}
			if (GUI.Button(this.addGUIRect_(new Vector2(pos.x + 96, pos.y), new Vector2(96, 20)), "削除"))
			{
				int index = tile_mgr.getSpriteIndex(Crypt.getHash(editor.CurrentTilePath));
				if (index >= 0)
				{
					// TileMgr also deletes the tiles of that sprite.
					tile_mgr.deleteSprite(sprite_list[index]);
					editor.selectSprite(0);
				}
			}
			pos.y += 24;
			// マップ
			if (GUI.Button(this.addGUIRect_(pos, new Vector2(96, 20)), "ロード"))
			{
				List<string> files = RootSystem.OpenLoadFileDialog("マップ|*.mapdata");
				if (files.Count > 0)
				{
					MapMgr.instance.loadData(toLocalPath_(files[0]));
					editor.selectSprite(0);
				}
			}
			if (GUI.Button(this.addGUIRect_(new Vector2(pos.x + 96, pos.y), new Vector2(96, 20)), "セーブ"))
			{
				List<string> files = RootSystem.OpenSaveFileDialog("マップ|*.mapdata");
				if (files.Count > 0)
				{
					saveMap_(toLocalPath_(files[0]));
				}
			}
			this.applyGUIRect_();
			GUI.DragWindow();
		}

		/// <summary>
		/// Writes path (.mapdata: the scroll limits as MapMgr.loadData reads them) and the .floor,
		/// .tile and .sprlist files beside it.
		/// </summary>
		private static void saveMap_(string path)
		{
			MapMgr mgr = MapMgr.instance;
			BinaryData data = new BinaryData();
			data.writeUnSigned1byte((int)MapMgr.RootParam.cScrollLimit);
			// Read back as unsigned 4-byte values: the same bytes for limits of zero or more.
			data.writeSigned4byte((int)(CameraSetting.ScrollMax.x * MapMgr.cPrecision));
			data.writeSigned4byte((int)(CameraSetting.ScrollMax.y * MapMgr.cPrecision));
			data.writeSigned4byte((int)(CameraSetting.ScrollMin.x * MapMgr.cPrecision));
			data.writeSigned4byte((int)(CameraSetting.ScrollMin.y * MapMgr.cPrecision));
			data.commit();
			data.saveFile(path);

			data = new BinaryData();
			mgr.FloorMgr.saveData(ref data);
			data.commit();
			data.saveFile(Path.ChangeExtension(path, "floor"));

			// A tile keeps the list index of its parent from when the parent was set; setting the
			// parent again renews it after tiles before it were deleted.
			foreach (Tile tile in mgr.TileMgr.getTileList())
			{
				if (tile.Parent) tile.Parent = tile.Parent;
			}
			data = new BinaryData();
			mgr.TileMgr.saveData(ref data);
			data.commit();
			data.saveFile(Path.ChangeExtension(path, "tile"));

			mgr.TileMgr.saveSpriteList(Path.ChangeExtension(path, "sprlist"));
			LogWindow.AddLog("MapEditor", "Saved " + path);
		}

		/// <summary>
		/// A dialog's full path made relative to the working folder when it lies inside it, as
		/// the game's own data paths are, so that sprite paths are saved relative to the list.
		/// </summary>
		private static string toLocalPath_(string path)
		{
			string full = Path.GetFullPath(path).Replace("\\", "/");
			string current = Path.GetFullPath(Environment.CurrentDirectory).Replace("\\", "/").TrimEnd('/') + "/";
			return full.StartsWith(current) ? full.Substring(current.Length) : full;
		}
	}
}
