/*
 * Keeps the map's tiles and the list of sprite images they draw from. Tiles are rebuilt from a
 * BinaryData stream and written back in list order. The sprite list is stored as a UTF-8 text file
 * with one comma-separated line per entry. deleteSprite treats a tile's getIndex as a position in
 * mTileSpriteInfo, so the order of that list is what ties tiles to images.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using MelbeFen.Basis;
using MelbeFen.Graphic;
using MelbeFen.ToolBase;
using System;
namespace MelbeFen.Map
{
    public class TileMgr
	{
		private List<Tile> mTileList = new List<Tile>();
		
		private List<TileSpriteInfo> mTileSpriteInfo = new List<TileSpriteInfo>();
		/// <summary>
		/// One sprite-list entry: an image path, its hash from Crypt.getHash (what getSpriteIndex
		/// matches on), the number passed to AnimTexture and the texture built from them.
		/// </summary>
		public class TileSpriteInfo
		{
			private string mPath;
			private byte[] mPathHash;
			private int mNum;
			private AnimTexture mTexture;
			
			public TileSpriteInfo(string path, int num, Vector2 center)
			{
				mPath = path;
				mPathHash = Crypt.getHash(path);
				mNum = num;
				mTexture = new AnimTexture(path, mNum, center);
			}
			public string getPath(){return mPath;}
			public byte[] getPathHash(){return mPathHash;}
			public int getNum(){return mNum;}
			public AnimTexture getTexture(){return mTexture;}
		}
		
		public List<Tile> getTileList() { return mTileList; }

		public List<Tile> getTileListSortByDrawOrder()
		{
			// Sorts a copy, so mTileList keeps the insertion order that getTileIndex and saveData
			// rely on.
			List<Tile> sorted_tile = new List<Tile>(mTileList);
			sorted_tile.Reverse();
			
			//後から描画
			sorted_tile.Sort(delegate(Tile a, Tile b)
			{
				// Higher DrawOrder sorts first; on equal DrawOrder, larger z sorts later. Example:
				// DrawOrder 2 vs 1 gives -100000, so a comes first; equal order with z 0.5 vs 0.2
				// gives 3000, so a comes after. A z gap of 10 weighs as much as one DrawOrder
				// step.
				return -100000 * (a.DrawOrder - b.DrawOrder) + (int)(10000 * (a.Position.z - b.Position.z));
			});
			
			return sorted_tile;
		}
		
		public void initialize()
		{
		}
		public void update()
		{
			foreach (Tile tile in mTileList)
			{
				tile.resetDone();
			}
		}

		/// <summary>
		/// Only x and y are taken from pos; the tile's own z stays, and z is part of the draw sort.
		/// </summary>
		public void entryTile(Tile new_tile, Vector3 pos)
		{
			new_tile.Position.x = pos.x;
			new_tile.Position.y = pos.y;
			mTileList.Add(new_tile);
		}
		/// <summary>
		/// Returns the position in mTileList, or -1 when the tile is not in it.
		/// </summary>
		public int getTileIndex(Tile target_tile)
		{
			int index = 0;
			foreach (Tile tile in getTileList())
			{
				if (target_tile == tile) return index;
				index++;
			}
			return -1;
		}
		public void deleteTile(Tile delete_tile)
		{
			mTileList.Remove(delete_tile);
			UnityEngine.Object.Destroy(delete_tile.gameObject);
		}
		public void allDeleteTile()
		{
			foreach (Tile tile in mTileList)
			{
				UnityEngine.Object.Destroy(tile.gameObject);
			}
			mTileList.Clear();
		}
		/// <summary>
		/// Existing tile objects are destroyed first, then tiles are read until the stream ends.
		/// </summary>
		public void loadData(BinaryData data)
		{
			allDeleteTile();
			
			while (!data.isEOF())
			{
				Tile new_tile = Tile.Create().AddComponent<Tile>();
				new_tile.loadData(data);
				mTileList.Add(new_tile);
			}

			// Runs only after the whole stream is read, so each tile's post-processing sees the
			// complete mTileList.
			foreach (Tile tile in getTileList())
			{
				tile.loadPostProcess();
			}
		}
		public void saveData(ref BinaryData data)
		{
			foreach (Tile tile in getTileList())
			{
				tile.saveData(ref data);
			}
		}
//画像リスト関係
		public List<TileSpriteInfo> getTileSpriteInfo() { return mTileSpriteInfo; }
		
		/// <summary>
		/// Matches by path hash; returns the list position, or -1 when no entry matches.
		/// </summary>
		public int getSpriteIndex(byte[] path_hash)
		{
			int index = 0;
			foreach (TileSpriteInfo info in mTileSpriteInfo)
			{
				if (Crypt.isEquals(info.getPathHash(), path_hash)) return index;
				index++;
			}
			return -1;
		}
		/// <summary>
		/// On a matching path, the image cache for that path is cleared and the entry is rebuilt
		/// with the existing entry's number and center, so only the texture is reloaded. Otherwise
		/// a fresh entry with its own AnimTexture is appended.
		/// </summary>
		public void addSprite(TileSpriteInfo info)
		{
			for (int index=0; index<mTileSpriteInfo.Count; index++)
			{
				TileSpriteInfo preInfo = mTileSpriteInfo[index];
				if (preInfo.getPath() == info.getPath()) //allow overwrite.
				{
					ImagePngCache.clear(preInfo.getPath());
					mTileSpriteInfo[index] = new TileSpriteInfo(preInfo.getPath(), preInfo.getNum(), preInfo.getTexture().Center);
					return;
				}
			}
			mTileSpriteInfo.Add(new TileSpriteInfo(info.getPath(), info.getNum() ,info.getTexture().Center));
		}
		public void deleteSprite(TileSpriteInfo info)
		{
			// The index is taken before the entry is removed, because tiles refer to sprites by
			// list position.
			int index = getSpriteIndex(info.getPathHash());
			
			List<Tile> del_tile_list = new List<Tile>();
			foreach (Tile tile in mTileList)
			{
				if (tile.getIndex() == index)
				{
					del_tile_list.Add(tile);
				}
			}
			// Matching tiles are collected first and deleted afterwards, since deleteTile removes
			// from mTileList and changing a list inside its own foreach throws.
			foreach(Tile del_tile in del_tile_list)
			{
				deleteTile(del_tile);
			}
			
			mTileSpriteInfo.Remove(info);
		}

		public void clearSpriteCache()
		{
			foreach (TileSpriteInfo info in mTileSpriteInfo)
			{
				ImagePngCache.clear(info.getPath());
				LogWindow.AddLog("MapMgr", info.getPath() + "のキャッシュを削除しました。");
			}
		}
		
		/// <summary>
		/// Line format is "num,cx,cy,relative path". Example: list file C:\maps\list.txt and image
		/// C:\maps\img\a.png give baseDir "C:/maps/" and the line "4,0.5,0.5,img/a.png". Any
		/// exception is only logged.
		/// </summary>
		public void saveSpriteList(string path)
		{
			FileInfo file_info = new FileInfo(path);
			try
			{
				
				using (StreamWriter sw = new StreamWriter(file_info.Create(),
					System.Text.Encoding.UTF8))
				{
					foreach (TileSpriteInfo info in mTileSpriteInfo)
					{
						string s = "";
						s = s + info.getNum().ToString() + ",";
						// Numbers are written with a point decimal in every culture, so a comma
						// never adds a field.
						s = s + info.getTexture().Center.x.ToString(CultureInfo.InvariantCulture) + ",";
						s = s + info.getTexture().Center.y.ToString(CultureInfo.InvariantCulture) + ",";
						string img_path = info.getPath().Replace("\\", "/");
						string baseDir = Path.GetDirectoryName(path).Replace("\\","/") + "/";
						img_path = img_path.Replace(baseDir, "");
						img_path = img_path.Replace("//", "/");
						s = s + img_path;
						sw.WriteLine(s);
					}
				}
			}
			catch (System.Exception e)
			{
				Debug.Log(e);
			}
		}
		
		public void loadSpriteList(string path)
		{
			// A missing file leaves the current list untouched. Once the file exists the list is
			// cleared, so a bad line stops loading and keeps only the entries read before it.
			if (!File.Exists(path)) return;
			FileInfo file_info = new FileInfo(path);
			try
			{
				mTileSpriteInfo.Clear();
				using (StreamReader sr = new StreamReader(file_info.OpenRead(),
					System.Text.Encoding.UTF8))
				{
					while (!sr.EndOfStream)
					{
						string line = sr.ReadLine();
						string[] splits = line.Split(',');
						int num = int.Parse(splits[0]);
						Vector2 center = new Vector2(float.Parse(splits[1], CultureInfo.InvariantCulture), float.Parse(splits[2], CultureInfo.InvariantCulture));
						string currentDir = Path.GetDirectoryName(path).Replace("\\", "/") + "/";
						// Rebuilds the absolute path by joining the list file's folder with the
						// stored relative path, undoing what saveSpriteList removed.
						string img_path = currentDir + splits[3];
						mTileSpriteInfo.Add(new TileSpriteInfo(img_path, num, center));
					}
				}
			}
			catch (System.Exception e)
			{
				Debug.Log(e);
			}
		}
	}
}
