// Stand-in for the host programs the editor starts: the map generator (fills the current map)
// and the game (reads a saved map file and reports what it would play). Both write their
// progress to a log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Base;

internal unsafe partial class Module1
{
	/// <summary>
	/// Fills the document's map with terrain made from the seed (patches of the terrain types
	/// around random centres), then draws a few rivers and roads between neighbour hexes.
	/// </summary>
	internal static bool RunMapGenerator(MapEditor2.MapDocument* doc, int seed, TextWriter log)
	{
		Logic.Extention.Map* m = (Logic.Extention.Map*)doc->map;
		List<string[]> terrain = GetGameResources("terrain");
		int w = m->core.GridWidth, h = m->core.GridHeight;
		if (terrain.Count == 0 || w == 0 || h == 0)
		{
			log.WriteLine("generator: no terrain types or an empty map");
			return false;
		}
		Random rnd = new Random(seed);
		log.WriteLine("generator: seed {0}, map {1} x {2}", seed, w, h);
		int centres = Math.Max(2, w * h / 24);
		int[] cx = new int[centres], cy = new int[centres], kind = new int[centres];
		for (int i = 0; i < centres; i++)
		{
			cx[i] = rnd.Next(w);
			cy[i] = rnd.Next(h);
			kind[i] = rnd.Next(terrain.Count);
		}
		std.NativeString* type = NewNativeString(""), sub = NewNativeString("");
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
			{
				int best = 0, bestDist = int.MaxValue;
				for (int i = 0; i < centres; i++)
				{
					int d = (x - cx[i]) * (x - cx[i]) + (y - cy[i]) * (y - cy[i]);
					if (d < bestDist) { bestDist = d; best = i; }
				}
				string[] row = terrain[kind[best]];
				AssignString(type, row[0]);
				AssignString(sub, row.Length > 1 ? row[1] : "");
				Index hex; hex.x = x; hex.y = y;
				SetHexTerrain(doc->map, &hex, type, sub, kind[best], null);
			}
		log.WriteLine("generator: terrain done ({0} patches)", centres);
		int rivers = DrawRandomLinks(doc, rnd, false, Math.Max(2, (w + h) / 8));
		int roads = DrawRandomLinks(doc, rnd, true, Math.Max(2, (w + h) / 6));
		log.WriteLine("generator: {0} river and {1} road links", rivers, roads);
		DestroyString(type); delete(type);
		DestroyString(sub); delete(sub);
		return true;
	}

	/// <summary>Random walks of linked neighbour hexes (both directions), as roads or rivers.</summary>
	static int DrawRandomLinks(MapEditor2.MapDocument* doc, Random rnd, bool roads, int walks)
	{
		Logic.Extention.Map* m = (Logic.Extention.Map*)doc->map;
		int links = 0;
		for (int k = 0; k < walks; k++)
		{
			Index a; a.x = rnd.Next(m->core.GridWidth); a.y = rnd.Next(m->core.GridHeight);
			int dir = rnd.Next(6), len = 4 + rnd.Next(m->core.GridWidth);
			for (int s = 0; s < len; s++)
			{
				if (rnd.Next(3) == 0) dir = (dir + (rnd.Next(2) == 0 ? 5 : 1)) % 6;
				Index b = HexNeighbourOf(&a, dir);
				if (!IsHexOnGrid(doc->map, &b)) break;
				bool added = roads ? AddRoadLink(GetMapRoads(doc->map), &a, &b) | AddRoadLink(GetMapRoads(doc->map), &b, &a)
					: AddRiverLink(GetMapRivers(doc->map), &a, &b) | AddRiverLink(GetMapRivers(doc->map), &b, &a);
				if (added) links++;
				a = b;
			}
		}
		return links;
	}

	/// <summary>
	/// The game stand-in: reads the saved map file and logs the map, the chosen faction and
	/// difficulty and what stands on the map for it. False (with the reason logged) when the file
	/// cannot be read as a map.
	/// </summary>
	internal static bool RunGame(string mapFile, int fraction, int difficulty, TextWriter log)
	{
		XmlDocument x = new XmlDocument();
		try
		{
			x.Load(mapFile);
		}
		catch (Exception e)
		{
			log.WriteLine("game: cannot read {0}: {1}", mapFile, e.Message);
			return false;
		}
		XmlElement info = x.DocumentElement == null ? null : x.DocumentElement["Info"];
		XmlElement engine = x.DocumentElement == null ? null : x.DocumentElement["Engine"];
		if (info == null || engine == null)
		{
			log.WriteLine("game: {0} is not a map file", mapFile);
			return false;
		}
		int buildings = 0, locations = 0, units = 0, own = 0;
		foreach (string line in engine.InnerText.Split('\n'))
		{
			string[] f = line.TrimEnd('\r').Split('\t');
			if (f[0] == "building") buildings++;
			else if (f[0] == "location") locations++;
			else if (f[0] == "unit" && I(f, 18) == difficulty)
			{
				units++;
				if (I(f, 2) == fraction) own++;
			}
		}
		log.WriteLine("game: map {0} ({1} x {2})", mapFile, info.GetAttribute("width"), info.GetAttribute("height"));
		log.WriteLine("game: faction {0}, difficulty {1}", fraction, difficulty);
		log.WriteLine("game: {0} buildings, {1} locations, {2} units ({3} of the faction)", buildings, locations, units, own);
		return true;
	}
}
