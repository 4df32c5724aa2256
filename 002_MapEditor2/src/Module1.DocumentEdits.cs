internal partial class Module1
{
	/// <summary>
	/// Copy-assigns one vector of 4-byte elements into another. Each vector keeps its first pointer
	/// at offset 4, its last pointer at offset 8 and its capacity end at offset 12, and counts come
	/// from (last - first) &gt;&gt; 2. The method takes one of three paths: overwrite in place when
	/// the source fits the target's size, overwrite then append when it fits the capacity, or free
	/// and reallocate otherwise. An empty source, or one with a null first pointer, clears the
	/// target instead. It returns target.
	/// </summary>
	internal static unsafe std.IntVector* CopyAssignVector(std.IntVector* target, std.IntVector* source)
	{
		// Self-assignment is skipped entirely. Without this check the reallocation path would
		// delete the very buffer it then copies from.
		if ((nint)target != (nint)source)
		{
			uint sourceFirst = *(uint*)((nint)source + 4L);
			int sourceLast = 0;
			int sourceCount = 0;
			if (sourceFirst != 0U)
			{
				sourceLast = *(int*)((nint)source + 8L);
				// Example: first at 1000 and last at 1012 give 12 >> 2 = 3 elements.
				sourceCount = (sourceLast - (int)sourceFirst) >> 2;
			}
			if (sourceCount == 0)
			{
				ClearVector(target);
			}
			else
			{
				uint targetFirst = *(uint*)((nint)target + 4L);
				int targetSize;
				if (targetFirst == 0U)
				{
					targetSize = 0;
				}
				else
				{
					targetSize = (*(int*)((nint)target + 8L) - (int)targetFirst) >> 2;
				}
				// The counts are compared as unsigned values. Example: a 3-element source and a
				// 5-element target. All 3 elements are copied over the front and last becomes
				// first + 12, which drops the trailing 2.
				if ((uint)sourceCount <= (uint)targetSize)
				{
					CopyUintsForward((uint*)sourceFirst, (uint*)(uint)sourceLast, (uint*)targetFirst);
					// The source count is read again before the target's last pointer is set to
					// first + count * 4.
					uint currentFirst = *(uint*)((nint)source + 4L);
					int currentCount;
					if (currentFirst == 0U)
					{
						currentCount = 0;
					}
					else
					{
						currentCount = (*(int*)((nint)source + 8L) - (int)currentFirst) >> 2;
					}
					*(int*)((nint)target + 8L) = currentCount * 4 + *(int*)((nint)target + 4L);
				}
				else
				{
					int targetCapacity;
					if (targetFirst == 0U)
					{
						targetCapacity = 0;
					}
					else
					{
						targetCapacity = (*(int*)((nint)target + 12L) - (int)targetFirst) >> 2;
					}
					// Here the source is larger than the target's size but still within its
					// capacity, so no allocation is needed.
					if ((uint)sourceCount <= (uint)targetCapacity)
					{
						// middle splits the source. Elements before it overwrite the target's
						// existing ones, and the rest are appended at the target's current last
						// through CopyRangeTo, whose returned end becomes the new last. Example:
						// GetIntVectorCount gives 2 for a target of capacity 6, and the source
						// holds 5. Two elements overwrite, 3 are appended, and last ends 20 bytes
						// past first.
						uint* middle = (uint*)(GetIntVectorCount(target) * 4U + sourceFirst);
						CopyUintsForward((uint*)sourceFirst, middle, (uint*)targetFirst);
						*(int*)((nint)target + 8L) = (int)CopyRangeTo(target, middle, (uint*)*(uint*)((nint)source + 8L), (uint*)*(uint*)((nint)target + 8L));
					}
					else
					{
						// The capacity is too small, so the old buffer is released and one sized
						// by GetIntVectorCount(source) is requested. The copy happens only when
						// AllocateIntVector returns true.
						if (targetFirst != 0U)
						{
							delete(targetFirst);
						}
						if (AllocateIntVector(target, GetIntVectorCount(source)))
						{
							*(int*)((nint)target + 8L) = (int)CopyRangeTo(target, (uint*)*(uint*)((nint)source + 4L), (uint*)*(uint*)((nint)source + 8L), (uint*)*(uint*)((nint)target + 4L));
						}
					}
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Returns true when either of the two leading ints differs, so two iterators count as equal
	/// only when both words match.
	/// </summary>
	internal static unsafe bool NotEqualPair(std.BitIterator* left, std.BitIterator* right)
	{
		return !(*(int*)left == *(int*)right && *(int*)((nint)left + 4L) == *(int*)((nint)right + 4L));
	}

	/// <summary>
	/// Copies 16-byte records from [_First, _Last) backwards, so the destination ending at _Dest
	/// may overlap the source when it lies later in memory. Each step moves the ints at offsets 0
	/// and 4 and the six bytes at offsets 8 to 13. It returns the start of the written range, and
	/// an empty range returns _Dest as given.
	/// </summary>
	internal static unsafe MapEditor2.AreaOutline.HexAndNeighbours* CopyBackwardHexes(MapEditor2.AreaOutline.HexAndNeighbours* _First, MapEditor2.AreaOutline.HexAndNeighbours* _Last, MapEditor2.AreaOutline.HexAndNeighbours* _Dest, std.random_access_iterator_tag iteratorCategory, std._Nonscalar_ptr_iterator_tag pointerCategory, std._Range_checked_iterator_tag rangeCategory)
	{
		if (_First != _Last)
		{
			do
			{
				_Last = (MapEditor2.AreaOutline.HexAndNeighbours*)((nint)_Last - 16L);
				_Dest = (MapEditor2.AreaOutline.HexAndNeighbours*)((nint)_Dest - 16L);
				*(int*)_Dest = *(int*)_Last;
				*(int*)((nint)_Dest + 4L) = *(int*)((nint)_Last + 4L);
				*(byte*)((nint)_Dest + 8L) = *(byte*)((nint)_Last + 8L);
				*(byte*)((nint)_Dest + 9L) = *(byte*)((nint)_Last + 9L);
				*(byte*)((nint)_Dest + 10L) = *(byte*)((nint)_Last + 10L);
				*(byte*)((nint)_Dest + 11L) = *(byte*)((nint)_Last + 11L);
				*(byte*)((nint)_Dest + 12L) = *(byte*)((nint)_Last + 12L);
				*(byte*)((nint)_Dest + 13L) = *(byte*)((nint)_Last + 13L);
			}
			while (_Last != _First);
		}
		return _Dest;
	}

	/// <summary>
	/// Copies the 4-byte elements in [_First, _Last) to _Ptr with memmove_s, which allows
	/// overlapping ranges. It returns the pointer just past the last element written. Example: a
	/// 12-byte span moves 3 elements and returns _Ptr + 12, while an empty span copies nothing and
	/// returns _Ptr. Callers store the result as the vector's new last pointer.
	/// </summary>
	internal static unsafe uint* CopyRangeTo(std.IntVector* vector, uint* _First, uint* _Last, uint* _Ptr)
	{
		uint count = (uint)(int)(((nint)_Last - (nint)_First) >> 2);
		int byteCount = (int)count * 4;
		nint end = byteCount + (nint)_Ptr;
		if (count > 0U)
		{
			memmove_s((void*)_Ptr, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (uint*)end;
	}

	internal static unsafe void ReleaseBuffer(std.TreeRootHolder* tree)
	{
		ReleaseTree(tree);
	}

	/// <summary>
	/// Sets the leading int to 0 and constructs the string at offset 4 in place. ResetLoadResult
	/// later clears the same two fields without constructing the string again.
	/// </summary>
	internal static unsafe MapEditor2.MapLoadResultInfo* InitLoadResult(MapEditor2.MapLoadResultInfo* info)
	{
		*(int*)info = 0;
		ConstructString((std.NativeString*)((nint)info + 4L));
		return info;
	}

	internal static unsafe void ResetLoadResult(MapEditor2.MapLoadResultInfo* info)
	{
		*(int*)info = 0;
		ClearString((std.NativeString*)((nint)info + 4L));
	}

	internal static unsafe void SetQuality(MapEditor2.MapDocument* document, int quality)
	{
		*(int*)((nint)document + 340L) = quality;
	}

	/// <summary>
	/// Returns the document to a blank state. Trigger and function listeners are notified first,
	/// then the map info at offset 4 is reset. The flags at offsets 333 and 335 are cleared, and
	/// each raises its change event only if it was set. The version at offset 336 is then zeroed,
	/// so the increment made by NextVersion does not survive. Finally the wrong-move vector at
	/// offset 380 is cleared and resized to zero.
	/// </summary>
	internal static unsafe void ResetDocument(MapEditor2.MapDocument* document)
	{
		MapEditor2.MapEditor.Get.FireTriggersChanged();
		MapEditor2.MapEditor.Get.FireFunctionsChanged();
		*(bool*)((nint)document + 332L) = false;
		ResetMapInfo((MapEditor2.MapInfo*)((nint)document + 4L));
		NextVersion(document);
		if (*(byte*)((nint)document + 333L) != 0)
		{
			*(bool*)((nint)document + 333L) = false;
			MapEditor2.MapEditor.Get.DoModifiedChanged();
		}
		if (0 != *(byte*)((nint)document + 335L))
		{
			*(bool*)((nint)document + 335L) = false;
			MapEditor2.MapEditor.Get.DoNeedRebuildChanged();
		}
		*(int*)((nint)document + 336L) = 0;
		std.WrongMoveVector* wrongMoves = (std.WrongMoveVector*)((nint)document + 380L);
		ClearVector(wrongMoves);
		ResizeIntVector(wrongMoves, 0U, 0);
	}

	internal static unsafe bool ConfirmBigMap(MapEditor2.MapInfo* map_info)
	{
		// The ints at offsets 0 and 4 are checked against a limit of 32, and those at offsets 8
		// and 12 against 16. Example: 40x20 with a 4x4 border exceeds 32 and asks the user, while
		// 32x32 with a 16x16 border passes silently.
		bool bigBorder = *(int*)((nint)map_info + 8L) > 16 || *(int*)((nint)map_info + 12L) > 16;
		int width = *(int*)map_info;
		bool bigMap = width > 32 || *(int*)((nint)map_info + 4L) > 32;
		if (bigBorder || bigMap)
		{
			object[] sizes = new object[4];
			sizes[0] = width;
			sizes[1] = *(int*)((nint)map_info + 4L);
			sizes[2] = *(int*)((nint)map_info + 8L);
			sizes[3] = *(int*)((nint)map_info + 12L);
			// The four values fill placeholders {0} to {3} of the localized text. Any answer other
			// than Yes, including closing the box, makes the method return false.
			if (ShowMessageBox(string.Format(LocalizeUI("#phMoment\n#phThisMap {0}x{1} #phAndBorederSize {2}x{3}.\n\n#phMessageMapSize"), sizes), LocalizeUI("#phBigMap"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) != System.Windows.Forms.DialogResult.Yes)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Reads the string at offset 108. Only when it compares equal to sky does the method assign
	/// it, advance the version and set the byte at offset 333. A differing value leaves the
	/// document untouched. The byte is set, and DoModifiedChanged fired, only on a change from
	/// false to true, so repeated edits send one notification.
	/// </summary>
	internal static unsafe void RemoveSkyEntry(MapEditor2.MapDocument* document, std.NativeString* sky)
	{
		std.NativeString* skyField = (std.NativeString*)((nint)document + 108L);
		if (AreStringsEqual(skyField, sky))
		{
			AssignString(skyField, sky);
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
		}
	}

	/// <summary>
	/// The strings at offsets 136 and 164 are handled independently, so one call can advance the
	/// version twice when both match.
	/// </summary>
	internal static unsafe void RemoveOceanAndRiver(MapEditor2.MapDocument* document, std.NativeString* ocean, std.NativeString* river)
	{
		std.NativeString* oceanField = (std.NativeString*)((nint)document + 136L);
		if (AreStringsEqual(oceanField, ocean))
		{
			AssignString(oceanField, ocean);
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
		}
		std.NativeString* riverField = (std.NativeString*)((nint)document + 164L);
		if (AreStringsEqual(riverField, river))
		{
			AssignString(riverField, river);
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
		}
	}

	/// <summary>
	/// Same rule as RemoveSkyEntry, applied to the string at offset 192.
	/// </summary>
	internal static unsafe void RemoveGrass(MapEditor2.MapDocument* document, std.NativeString* grass)
	{
		std.NativeString* grassField = (std.NativeString*)((nint)document + 192L);
		if (AreStringsEqual(grassField, grass))
		{
			AssignString(grassField, grass);
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
		}
	}

	/// <summary>
	/// Same rule as RemoveSkyEntry, applied to the string at offset 220.
	/// </summary>
	internal static unsafe void RemoveStartSong(MapEditor2.MapDocument* document, std.NativeString* startSong)
	{
		std.NativeString* startSongField = (std.NativeString*)((nint)document + 220L);
		if (AreStringsEqual(startSongField, startSong))
		{
			AssignString(startSongField, startSong);
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
		}
	}

	/// <summary>
	/// Same rule as RemoveSkyEntry, applied to the string at offset 248.
	/// </summary>
	internal static unsafe void RemovePlaylist(MapEditor2.MapDocument* document, std.NativeString* playlist)
	{
		std.NativeString* playlistField = (std.NativeString*)((nint)document + 248L);
		if (AreStringsEqual(playlistField, playlist))
		{
			AssignString(playlistField, playlist);
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
		}
	}

	/// <summary>
	/// Forwards to the base-type overload and returns target, so assignments can be chained.
	/// </summary>
	internal static unsafe std.OpaqueIteratorG* AssignIterator(std.OpaqueIteratorG* target, std.OpaqueIteratorG* source)
	{
		AssignIterator((std.OpaqueIteratorGBase*)target, (std.OpaqueIteratorGBase*)source);
		return target;
	}

	/// <summary>
	/// The version advances on every call, even when the flag already equals modified. Only the
	/// listener notification depends on a real change.
	/// </summary>
	internal static unsafe void SetModified(MapEditor2.MapDocument* document, bool modified)
	{
		NextVersion(document);
		if (*(byte*)((nint)document + 333L) != (modified ? 1 : 0))
		{
			*(bool*)((nint)document + 333L) = modified;
			MapEditor2.MapEditor.Get.DoModifiedChanged();
		}
	}

	/// <summary>
	/// Unlike SetModified, this leaves the version counter alone.
	/// </summary>
	internal static unsafe void SetNeedRebuild(MapEditor2.MapDocument* document, bool need)
	{
		if ((need ? 1 : 0) != *(byte*)((nint)document + 335L))
		{
			*(bool*)((nint)document + 335L) = need;
			MapEditor2.MapEditor.Get.DoNeedRebuildChanged();
		}
	}

	/// <summary>
	/// Post-increment: a counter of 7 is stored as 8 and 7 is returned. The edit methods here call
	/// it on each accepted change before touching the flag at offset 333.
	/// </summary>
	internal static unsafe int NextVersion(MapEditor2.MapDocument* document)
	{
		int version = *(int*)((nint)document + 336L);
		*(int*)((nint)document + 336L) = version + 1;
		return version;
	}

	/// <summary>
	/// Both output vectors are emptied first. Then the unit lists of players 0, 1 and 2 from the
	/// container at offset 376 are scanned, and each scan appends to its matching vector.
	/// </summary>
	internal static unsafe void RebuildWrongMoveLists(MapEditor2.MapDocument* document, std.WrongMoveVector* wrongGround, std.WrongMoveVector* wrongFly)
	{
		ResizeIntVector(wrongGround, 0U, 0);
		ResizeIntVector(wrongFly, 0U, 0);
		int player = 0;
		do
		{
			CollectWrongGroundMoves(document, wrongGround, GetPlayerUnits(*(int*)((nint)document + 376L), player));
			CollectWrongFlyMoves(document, wrongFly, GetPlayerUnits(*(int*)((nint)document + 376L), player));
			player++;
		}
		while (player < 3);
	}

	/// <summary>
	/// Looks up the preset named by the map at offset 372 and the tile index for type and subType,
	/// then asks SetHexTerrain to apply them. Only a successful placement advances the version and
	/// sets the flags at offsets 333 and 335. A refused placement returns false and leaves the
	/// document unchanged.
	/// </summary>
	internal static unsafe bool TryPlaceTerrain(MapEditor2.MapDocument* document, Base.Index* hex_pos, std.NativeString* type, std.NativeString* subType)
	{
		Logic.Extention.Preset* preset = FindPresetByName(GetPresetManager(), GetMapPresetName(*(int*)((nint)document + 372L)));
		int tileIndex = FindTerrainIndex(MapEditor2.MapEditor.Get.GetTerrainResources(), type, subType);
		if (SetHexTerrain(*(int*)((nint)document + 372L), hex_pos, type, subType, tileIndex, preset))
		{
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
			if (1 != *(byte*)((nint)document + 335L))
			{
				*(bool*)((nint)document + 335L) = true;
				MapEditor2.MapEditor.Get.DoNeedRebuildChanged();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Links are added in both directions, each only when its starting hex lies on the grid.
	/// Example: with from on the grid and to outside it, only the link from from to to is added.
	/// </summary>
	internal static unsafe bool TryLinkPaths(MapEditor2.MapDocument* document, Base.Index* from, Base.Index* to)
	{
		Logic.Extention.RiverLinks* paths = GetMapRivers(*(int*)((nint)document + 372L));
		bool changed = false;
		if (IsHexOnGrid(*(int*)((nint)document + 372L), from))
		{
			changed = AddRiverLink(paths, from, to);
		}
		if (IsHexOnGrid(*(int*)((nint)document + 372L), to))
		{
			// AddRiverLink is the left operand, so it runs even when changed is already true.
			// Putting changed first would skip the reverse link.
			changed = (AddRiverLink(paths, to, from) || changed);
		}
		// The version and both flags change only when at least one link was actually added.
		if (changed)
		{
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
			if (1 != *(byte*)((nint)document + 335L))
			{
				*(bool*)((nint)document + 335L) = true;
				MapEditor2.MapEditor.Get.DoNeedRebuildChanged();
			}
		}
		return changed;
	}

	/// <summary>
	/// Same two-way rule as TryLinkPaths, applied to the road links.
	/// </summary>
	internal static unsafe bool TryLinkRoads(MapEditor2.MapDocument* document, Base.Index* from, Base.Index* to)
	{
		Logic.Extention.RoadLinks* roads = GetMapRoads(*(int*)((nint)document + 372L));
		bool changed = false;
		if (IsHexOnGrid(*(int*)((nint)document + 372L), from))
		{
			changed = AddRoadLink(roads, from, to);
		}
		if (IsHexOnGrid(*(int*)((nint)document + 372L), to))
		{
			// The call stays on the left of || so the reverse link is always attempted.
			changed = (AddRoadLink(roads, to, from) || changed);
		}
		if (changed)
		{
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
			if (1 != *(byte*)((nint)document + 335L))
			{
				*(bool*)((nint)document + 335L) = true;
				MapEditor2.MapEditor.Get.DoNeedRebuildChanged();
			}
		}
		return changed;
	}

	/// <summary>
	/// Works on the byte at offset 84 of the hex cell. It returns false for a hex off the grid or
	/// one whose byte is already set. Otherwise it sets the byte and marks the document modified,
	/// without touching the flag at offset 335.
	/// </summary>
	internal static unsafe bool TrySetHexFlagOn(MapEditor2.MapDocument* document, Base.Index* hex)
	{
		if (IsHexOnGrid(*(int*)((nint)document + 372L), hex))
		{
			if (*(bool*)((nint)GetHexCell(*(int*)((nint)document + 372L), hex) + 84L))
			{
				return false;
			}
			*(bool*)((nint)GetHexCell(*(int*)((nint)document + 372L), hex) + 84L) = true;
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Mirror of TrySetHexFlagOn: it returns false when the hex is off the grid or the byte is
	/// already clear.
	/// </summary>
	internal static unsafe bool TrySetHexFlagOff(MapEditor2.MapDocument* document, Base.Index* hex)
	{
		if (IsHexOnGrid(*(int*)((nint)document + 372L), hex))
		{
			if (!*(bool*)((nint)GetHexCell(*(int*)((nint)document + 372L), hex) + 84L))
			{
				return false;
			}
			*(bool*)((nint)GetHexCell(*(int*)((nint)document + 372L), hex) + 84L) = false;
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Searches the building resources in order, stored as a 4-byte element vector at offset 180 of
	/// the collection. It looks for the first entry whose string at offset 56 equals the
	/// settlement's string at offset 28, and stores that position at offset 120. With no match, or
	/// no resources, the stored index keeps its old value.
	/// </summary>
	internal static unsafe void UpdateBuildingIndex(MapEditor2.MapDocument* document, Logic.Extention.Settlement* building)
	{
		MapEditor2.DocResource_BuildingCollection* buildingsResources = MapEditor2.MapEditor.Get.GetBuildingsResources();
		uint first = *(uint*)((nint)buildingsResources + (nint)180 + 4L);
		int count;
		if (first == 0U)
		{
			count = 0;
		}
		else
		{
			count = (*(int*)((nint)buildingsResources + (nint)180 + 8L) - (int)first) >> 2;
		}
		int index = 0;
		if (index < count)
		{
			std.NativeString* name = (std.NativeString*)((nint)building + 28L);
			do
			{
				if (AreStringsEqual((std.NativeString*)((nint)GetBuildingResource(buildingsResources, index) + 56L), name))
				{
					*(int*)((nint)building + 120L) = index;
					break;
				}
				index++;
			}
			while (index < count);
		}
	}

	internal static unsafe Logic.Extention.Settlement* FindSettlement(MapEditor2.MapDocument* document, int uid)
	{
		return FindSettlementByUid(*(int*)((nint)document + 372L), uid);
	}

	internal static unsafe Logic.Extention.AltLocation* FindAltLocation(MapEditor2.MapDocument* document, int uid)
	{
		return FindAltLocationByUid(*(int*)((nint)document + 372L), uid);
	}

	/// <summary>
	/// Locations are matched against either the location resources or the building resources,
	/// depending on IsAltLocationBuilding. The first match wins; no match leaves the index unchanged.
	/// </summary>
	internal static unsafe void UpdateLocationIndex(MapEditor2.MapDocument* document, Logic.Extention.AltLocation* location)
	{
		if (!IsAltLocationBuilding(location))
		{
			MapEditor2.DocResource_LocationCollection* locationsResources = MapEditor2.MapEditor.Get.GetLocationsResources();
			// A null first pointer counts as zero resources, so the loop is skipped and the index
			// is left as it was.
			uint first = *(uint*)((nint)locationsResources + (nint)180 + 4L);
			int count;
			if (first == 0U)
			{
				count = 0;
			}
			else
			{
				count = (*(int*)((nint)locationsResources + (nint)180 + 8L) - (int)first) >> 2;
			}
			int index = 0;
			if (index < count)
			{
				do
				{
					MapEditor2.DocResource_Location* resource = GetLocationResource(locationsResources, index);
					if (AreStringsEqual(GetAltLocationType(location), (std.NativeString*)((nint)resource + 56L)))
					{
						SetAltLocationResourceIndex(location, index);
						break;
					}
					index++;
				}
				while (index < count);
			}
		}
		else
		{
			MapEditor2.DocResource_BuildingCollection* buildingsResources = MapEditor2.MapEditor.Get.GetBuildingsResources();
			uint first = *(uint*)((nint)buildingsResources + (nint)180 + 4L);
			int count;
			if (first == 0U)
			{
				count = 0;
			}
			else
			{
				count = (*(int*)((nint)buildingsResources + (nint)180 + 8L) - (int)first) >> 2;
			}
			int index = 0;
			if (index < count)
			{
				do
				{
					if (AreStringsEqual((std.NativeString*)((nint)GetBuildingResource(buildingsResources, index) + 56L), GetAltLocationType(location)))
					{
						SetAltLocationResourceIndex(location, index);
						break;
					}
					index++;
				}
				while (index < count);
			}
		}
	}

	internal static unsafe void SetDocumentId(MapEditor2.MapDocument* document, int id)
	{
		*(int*)document = id;
	}

	/// <summary>
	/// The int at offset 0, which SetDocumentId writes, selects the player whose units are returned
	/// from the container at offset 376.
	/// </summary>
	internal static unsafe std.UnitList* GetPlayerState(MapEditor2.MapDocument* document)
	{
		int player = *(int*)document;
		return GetPlayerUnits(*(int*)((nint)document + 376L), player);
	}

	internal static unsafe std.UnitList* GetPlayerStateAt(MapEditor2.MapDocument* document, int player)
	{
		return GetPlayerUnits(*(int*)((nint)document + 376L), player);
	}

	internal static unsafe void ClearPlayerStates(MapEditor2.MapDocument* document)
	{
		RemoveAllUnits(*(int*)((nint)document + 376L));
	}

	/// <summary>
	/// The int at offset 0 is passed as the player, so the lookup is scoped to the current player.
	/// </summary>
	internal static unsafe Logic.Extention.GameUnitInfo* FindUnitInfo(MapEditor2.MapDocument* document, Base.Index* hex_index_with_no_border, bool isAir)
	{
		return FindUnitAt(*(int*)((nint)document + 376L), hex_index_with_no_border, isAir, *(int*)document);
	}

	internal static unsafe bool TryGetEditorUnit(MapEditor2.MapDocument* document, int uid, Logic.Extention.EditorUnitInfo* out_info)
	{
		return TryCopyUnitByUid(*(int*)((nint)document + 376L), uid, out_info);
	}

	/// <summary>
	/// The unit is removed only when IsHexFreeOfUnits reports false for its hex and air flag. Otherwise nothing
	/// changes and false is returned.
	/// </summary>
	internal static unsafe bool TryRemoveUnit(MapEditor2.MapDocument* document, Logic.Extention.EditorUnitInfo* unit)
	{
		// The unit's hex is read from offset 32 of the unit record and its air flag from the byte
		// at offset 40.
		if (!IsHexFreeOfUnits(*(int*)((nint)document + 376L), (Base.Index*)((nint)unit + 32L), *(byte*)((nint)unit + 40L) != 0))
		{
			bool removed = RemoveUnit(*(int*)((nint)document + 376L), unit);
			if (removed)
			{
				NextVersion(document);
				if (*(byte*)((nint)document + 333L) != 1)
				{
					*(bool*)((nint)document + 333L) = true;
					MapEditor2.MapEditor.Get.DoModifiedChanged();
				}
			}
			return removed;
		}
		return false;
	}

	/// <summary>
	/// The check TryRemoveUnit makes before it removes; the unit stays on the map.
	/// </summary>
	internal static unsafe bool CanRemoveUnit(MapEditor2.MapDocument* document, Logic.Extention.EditorUnitInfo* unit)
	{
		return !IsHexFreeOfUnits(*(int*)((nint)document + 376L), (Base.Index*)((nint)unit + 32L), *(byte*)((nint)unit + 40L) != 0);
	}

	/// <summary>
	/// Unlike TryRemoveUnit, no hex check is made. Only a successful removal by uid advances the
	/// version and marks the document modified.
	/// </summary>
	internal static unsafe bool TryRemoveUnitById(MapEditor2.MapDocument* document, int uid)
	{
		bool removed = RemoveUnitByUid(*(int*)((nint)document + 376L), uid);
		if (removed)
		{
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
		}
		return removed;
	}

	/// <summary>
	/// These three area queries and ClearAreaOutline all work on the outline stored at offset 464
	/// of the document.
	/// </summary>
	internal static unsafe bool IsHexInArea(MapEditor2.MapDocument* document, Base.Index* hex_index_with_no_border)
	{
		return OutlineContains((MapEditor2.AreaOutline*)((nint)document + 464L), hex_index_with_no_border);
	}

	internal static unsafe bool HasAreaHex(MapEditor2.MapDocument* document, Base.Index* hex_index_with_no_border)
	{
		return IsHexBesideOutline((MapEditor2.AreaOutline*)((nint)document + 464L), hex_index_with_no_border);
	}

	internal static unsafe bool IsHexOutlined(MapEditor2.MapDocument* document, Base.Index* hex_index_with_no_border)
	{
		return IsHexOnOutlineEdge((MapEditor2.AreaOutline*)((nint)document + 464L), hex_index_with_no_border);
	}

	internal static unsafe void ClearAreaOutline(MapEditor2.MapDocument* document)
	{
		ClearAreaOutline((MapEditor2.AreaOutline*)((nint)document + 464L));
	}

	/// <summary>
	/// The modified notification comes before FireUAsChanged. FireUAsChanged fires on every call,
	/// even when the document was already modified.
	/// </summary>
	internal static unsafe void AddUserArea(MapEditor2.MapDocument* document, Logic.Extention.UserArea* ua)
	{
		AppendUserArea(GetUserAreaVector(*(int*)((nint)document + 372L)), ua);
		NextVersion(document);
		if (*(byte*)((nint)document + 333L) != 1)
		{
			*(bool*)((nint)document + 333L) = true;
			MapEditor2.MapEditor.Get.DoModifiedChanged();
		}
		MapEditor2.MapEditor.Get.FireUAsChanged();
	}

	/// <summary>
	/// Same order as AddUserArea: removal, version bump, modified notification, then
	/// FireUAsChanged.
	/// </summary>
	internal static unsafe void RemoveUserArea(MapEditor2.MapDocument* document, int idx)
	{
		RemoveUserAreaAt(GetUserAreaVector(*(int*)((nint)document + 372L)), idx);
		NextVersion(document);
		if (*(byte*)((nint)document + 333L) != 1)
		{
			*(bool*)((nint)document + 333L) = true;
			MapEditor2.MapEditor.Get.DoModifiedChanged();
		}
		MapEditor2.MapEditor.Get.FireUAsChanged();
	}

	internal static unsafe Logic.Extention.UserArea* GetUserArea(MapEditor2.MapDocument* document, int idx)
	{
		return GetUserAreaAt(GetUserAreaVector(*(int*)((nint)document + 372L)), idx);
	}

	/// <summary>
	/// Assigns the hex to the faction only when IsHexInDeployZone reports false, and only then marks the map
	/// modified.
	/// </summary>
	internal static unsafe bool TryAssignFraction(MapEditor2.MapDocument* document, Base.Index* hex_index_with_no_border, int fractionId)
	{
		if (!IsHexInDeployZone(document, hex_index_with_no_border, fractionId))
		{
			AssignHexToZone(GetDeployZone(*(int*)((nint)document + 372L), fractionId), hex_index_with_no_border);
			NextVersion(document);
			if (*(byte*)((nint)document + 333L) != 1)
			{
				*(bool*)((nint)document + 333L) = true;
				MapEditor2.MapEditor.Get.DoModifiedChanged();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Index 0 is answered with 0 without any lookup. Any other index reads record index - 1 from
	/// an array of 184-byte records whose first pointer sits at offset 4 of the fractions storage.
	/// Example: index 3 reads the record at first + 368.
	/// </summary>
	internal static unsafe int GetScenarioEntry(MapEditor2.MapDocument* document, int index)
	{
		if (index == 0)
		{
			return 0;
		}
		return GetFractionId(*(int*)((nint)GetFractionsStorage(GetScenarioFractions((Logic.Scenario*)((nint)document + 396L))) + 4L) + index * 184 - 184);
	}

	/// <summary>
	/// Destroys the elements between first and last through DestroyRange4, frees the buffer, then
	/// zeroes all three pointers. With a null first pointer only the zeroing happens, so a second
	/// call finds nothing to free.
	/// </summary>
	internal static unsafe void ClearBuffer(std.OpaqueVector* buffer)
	{
		uint first = *(uint*)((nint)buffer + 4L);
		if (first != 0U)
		{
			DestroyRange4(buffer, first, *(int*)((nint)buffer + 8L));
			delete(*(int*)((nint)buffer + 4L));
		}
		*(int*)((nint)buffer + 4L) = 0;
		*(int*)((nint)buffer + 8L) = 0;
		*(int*)((nint)buffer + 12L) = 0;
	}

	/// <summary>
	/// Copies the pointer at offset 4 of the list into the iterator and returns the iterator.
	/// </summary>
	internal static unsafe std.SettlementList.SettlementIterator* ReadSettlementListHead(std.SettlementList* list, std.SettlementList.SettlementIterator* iterator)
	{
		*(int*)iterator = *(int*)((nint)list + 4L);
		return iterator;
	}

	/// <summary>
	/// Same three-path copy-assignment as CopyAssignVector, but for 8-byte index elements, so
	/// counts use &gt;&gt; 3 and last advances by count * 8.
	/// </summary>
	internal static unsafe std.PairVector* CopyAssignIndexList(std.PairVector* target, std.PairVector* source)
	{
		if ((nint)target != (nint)source)
		{
			uint sourceFirst = *(uint*)((nint)source + 4L);
			int sourceLast = 0;
			int sourceCount = 0;
			if (sourceFirst != 0U)
			{
				sourceLast = *(int*)((nint)source + 8L);
				sourceCount = (sourceLast - (int)sourceFirst) >> 3;
			}
			if (sourceCount == 0)
			{
				ClearVector(target);
			}
			else
			{
				uint targetFirst = *(uint*)((nint)target + 4L);
				int targetSize;
				if (targetFirst == 0U)
				{
					targetSize = 0;
				}
				else
				{
					targetSize = (*(int*)((nint)target + 8L) - (int)targetFirst) >> 3;
				}
				// Example: 2 source indexes copied into a target of 4 overwrite the first 2 and
				// set last to first + 16.
				if ((uint)sourceCount <= (uint)targetSize)
				{
					CopyIndexRange((Base.Index*)sourceFirst, (Base.Index*)(uint)sourceLast, (Base.Index*)targetFirst);
					uint currentFirst = *(uint*)((nint)source + 4L);
					int currentCount;
					if (currentFirst == 0U)
					{
						currentCount = 0;
					}
					else
					{
						currentCount = (*(int*)((nint)source + 8L) - (int)currentFirst) >> 3;
					}
					*(int*)((nint)target + 8L) = currentCount * 8 + *(int*)((nint)target + 4L);
				}
				else
				{
					int targetCapacity;
					if (targetFirst == 0U)
					{
						targetCapacity = 0;
					}
					else
					{
						targetCapacity = (*(int*)((nint)target + 12L) - (int)targetFirst) >> 3;
					}
					if ((uint)sourceCount <= (uint)targetCapacity)
					{
						// middle is sourceFirst advanced by CountIndexes(target) elements of 8
						// bytes. The part before it overwrites the target, and the rest is
						// appended at the target's last.
						Base.Index* middle = (Base.Index*)(CountIndexes(target) * 8U + sourceFirst);
						CopyIndexRange((Base.Index*)sourceFirst, middle, (Base.Index*)targetFirst);
						*(int*)((nint)target + 8L) = (int)CopyIndexRangeToBuffer(target, middle, (Base.Index*)*(uint*)((nint)source + 8L), (Base.Index*)*(uint*)((nint)target + 8L));
					}
					else
					{
						if (targetFirst != 0U)
						{
							delete(targetFirst);
						}
						if (AllocateIndexes(target, CountIndexes(source)))
						{
							*(int*)((nint)target + 8L) = (int)CopyIndexRangeToBuffer(target, (Base.Index*)*(uint*)((nint)source + 4L), (Base.Index*)*(uint*)((nint)source + 8L), (Base.Index*)*(uint*)((nint)target + 4L));
						}
					}
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Zeroes the first, last and capacity pointers at offsets 4, 8 and 12, leaves offset 0 as it
	/// was, and returns the list.
	/// </summary>
	internal static unsafe std.UnitList* InitEmptyList(std.UnitList* list)
	{
		*(int*)((nint)list + 4L) = 0;
		*(int*)((nint)list + 8L) = 0;
		*(int*)((nint)list + 12L) = 0;
		return list;
	}

	internal static unsafe void ReleaseList(std.UnitList* list)
	{
		ReleaseGameUnits(list);
	}

	/// <summary>
	/// Frees the buffer directly with delete, without the per-element destruction step that
	/// ClearBuffer performs, then zeroes the three pointers.
	/// </summary>
	internal static unsafe void ClearWrongMoveBuffer(std.WrongMoveVector* buffer)
	{
		uint first = *(uint*)((nint)buffer + 4L);
		if (first != 0U)
		{
			delete(first);
		}
		*(int*)((nint)buffer + 4L) = 0;
		*(int*)((nint)buffer + 8L) = 0;
		*(int*)((nint)buffer + 12L) = 0;
	}

	/// <summary>
	/// The element is taken to start 8 bytes into the node whose address the iterator holds.
	/// </summary>
	internal static unsafe Logic.Extention.AltLocation* GetAltLocationOf(std.AltLocationList.MapIterator* iterator)
	{
		return (Logic.Extention.AltLocation*)(*(int*)iterator + 8);
	}

	/// <summary>
	/// Same 8-byte step into the node as GetAltLocationOf.
	/// </summary>
	internal static unsafe Logic.Extention.Settlement* GetSettlementOf(std.SettlementList.SettlementIterator* iterator)
	{
		return (Logic.Extention.Settlement*)(*(int*)iterator + 8);
	}

	/// <summary>
	/// Checks the two 4-byte element vectors at offsets 68 and 36. It returns true only when both
	/// are empty, counting a null first pointer as empty, so one element in either gives false.
	/// </summary>
	internal static unsafe bool AreBuildingPropsListsEmpty(MapEditor2.BuildingPropsChange* pair)
	{
		uint secondFirst = *(uint*)((nint)pair + (nint)68 + 4L);
		if (secondFirst == 0U || ((*(int*)((nint)pair + (nint)68 + 8L) - (int)secondFirst) >> 2) == 0)
		{
			uint firstFirst = *(uint*)((nint)pair + (nint)36 + 4L);
			if (firstFirst == 0U || ((*(int*)((nint)pair + (nint)36 + 8L) - (int)firstFirst) >> 2) == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same test as AreBuildingPropsListsEmpty, on the same two offsets.
	/// </summary>
	internal static unsafe bool AreLocationPropsListsEmpty(MapEditor2.LocationPropsChange* pair)
	{
		uint secondFirst = *(uint*)((nint)pair + (nint)68 + 4L);
		if (secondFirst == 0U || ((*(int*)((nint)pair + (nint)68 + 8L) - (int)secondFirst) >> 2) == 0)
		{
			uint firstFirst = *(uint*)((nint)pair + (nint)36 + 4L);
			if (firstFirst == 0U || ((*(int*)((nint)pair + (nint)36 + 8L) - (int)firstFirst) >> 2) == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Copies the list's first pointer at offset 4 into the iterator.
	/// </summary>
	internal static unsafe std.UserAreaIterator* GetFirstOf(std.NodeListBase* list, std.UserAreaIterator* iterator)
	{
		*(int*)iterator = *(int*)((nint)list + 4L);
		return iterator;
	}

	/// <summary>
	/// Copies the list's last pointer at offset 8 into the iterator.
	/// </summary>
	internal static unsafe std.UserAreaIterator* GetLastOf(std.NodeListBase* list, std.UserAreaIterator* iterator)
	{
		*(int*)iterator = *(int*)((nint)list + 8L);
		return iterator;
	}

	/// <summary>
	/// The three pointers are zeroed first, so a zero capacity leaves an empty list and returns
	/// false without allocating.
	/// </summary>
	internal static unsafe bool AllocateUserAreas(std.NodeListBase* list, uint _Capacity)
	{
		*(int*)((nint)list + 4L) = 0;
		*(int*)((nint)list + 8L) = 0;
		*(int*)((nint)list + 12L) = 0;
		if (_Capacity != 0U)
		{
			// Capacities above this limit call ThrowLengthError before allocation. Each user area takes 68
			// bytes.
			if (63161283U < _Capacity)
			{
				ThrowLengthError();
			}
			// First and last both start at the new buffer, so the list begins empty, and the
			// capacity end lies _Capacity * 68 bytes further on. Example: 3 areas put it 204 bytes
			// past the start.
			Logic.Extention.UserArea* areas = AllocateUserAreaBuffer((std.UserAreaAllocator*)list, _Capacity);
			*(int*)((nint)list + 4L) = (int)areas;
			*(int*)((nint)list + 8L) = (int)areas;
			*(int*)((nint)list + 12L) = (int)((int)_Capacity * 68 + (nint)areas);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Calls DestroyUserArea on each 68-byte element from first up to last, not up to the capacity
	/// end. It then frees the buffer and zeroes the three pointers.
	/// </summary>
	internal static unsafe void FreeUserAreas(std.NodeListBase* list)
	{
		uint first = *(uint*)((nint)list + 4L);
		if (first != 0U)
		{
			Logic.Extention.UserArea* end = (Logic.Extention.UserArea*)*(uint*)((nint)list + 8L);
			Logic.Extention.UserArea* current = (Logic.Extention.UserArea*)first;
			if ((nint)current != (nint)end)
			{
				do
				{
					DestroyUserArea(current, 0U);
					current = (Logic.Extention.UserArea*)((nint)current + 68);
				}
				while ((nint)current != (nint)end);
			}
			delete(*(int*)((nint)list + 4L));
		}
		*(int*)((nint)list + 4L) = 0;
		*(int*)((nint)list + 8L) = 0;
		*(int*)((nint)list + 12L) = 0;
	}

	/// <summary>
	/// Clears the list contents, frees the block at offset 4 and zeroes that pointer.
	/// </summary>
	internal static unsafe void FreeRoadList(std.RoadList* list)
	{
		ClearRoadList(list);
		delete(*(int*)((nint)list + 4L));
		*(int*)((nint)list + 4L) = 0;
	}
}
