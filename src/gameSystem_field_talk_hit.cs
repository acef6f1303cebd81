/*
 * Collision and interaction checks for characters on a grid of 60-pixel tiles, with each
 * character's state held in parallel arrays in app and indexed by num. mov_hit_chk tests the
 * leading corner points of a character's box at a proposed position against tile values and height
 * layers. It refines those results with the shaped-tile tests hedge_hit_chk, L_hit_chk and
 * blk_hit_chk, then with character and warp checks, and returns the tile value with bit 8192
 * marking a block by a character or warp. talk_chk_sub collects a candidate per corner (event
 * tiles in modes 3 and 99, characters otherwise) and keeps the nearest one. ply_jump_chk and
 * chr_throw_chk write a destination into ply_act_mov_pos. The per-corner heights in gchr_height
 * are shared state: gchr_hig_get sets them, mov_hit_chk reads them and rewrites them when mod is
 * 0.
 */
using UnityEngine;
using System;
using Random = System.Random;

public partial class gameSystem
{
	private int mov_hit_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mod)
	{
		// A character with move type 5 returns 0 at once, so no tile or character ever blocks it.
		if (app.gchr_move_type[num] == 5)
		{
			return 0;
		}
		// vec values of 4 and above test three corner points from move_point_tbl; lower values
		// test two.
		int pointCount = 2;
		if (vec >= 4)
		{
			pointCount = 3;
		}
		// One less than the size, so adding it lands on the last pixel inside the box: a 40-wide
		// box at x=100 reaches 139, which is in tile column 2.
		int sizeX = (int)(app.gchr_atr_size_x[num] - 1);
		int sizeY = (int)(app.gchr_atr_size_y[num] - 1);
		int[] hits = new int[3];
		int[] heights = new int[3];
		int result = 0;
		// Move type 11 skips the height-layer comparison below.
		int ignoreHeight = 0;
		if (app.gchr_move_type[num] == 11)
		{
			ignoreHeight = 1;
		}
		for (int i = 0; i < pointCount; i++)
		{
			int checkX = (int)x;
			int checkY = (int)y;
			// The same corner at the character's current object position, used for the lower-side
			// tile lookup and as the start of the sweep in the shaped-tile tests.
			int prevX = (int)app.gchr_object_x[num];
			int prevY = (int)app.gchr_object_y[num];
			// Corner codes: 0 keeps the origin, 1 adds the width, 2 adds the height and 3 adds
			// both.
			switch (this.move_point_tbl[(int)vec][i])
			{
			case 1:
				checkX += sizeX;
				prevX += sizeX;
				break;
			case 2:
				checkY += sizeY;
				prevY += sizeY;
				break;
			case 3:
				checkX += sizeX;
				checkY += sizeY;
				prevX += sizeX;
				prevY += sizeY;
				break;
			}
			int mapX = checkX / 60;
			int mapY = checkY / 60;
			// Negative coordinates are rejected before the tile index is trusted, because integer
			// division truncates toward zero and -30/60 would give tile 0.
			if (checkX < 0 || checkY < 0 || map_over_chk(app, num, mapX, mapY))
			{
				// Off-map corners get atrWlk[1], which the test further down treats as blocked.
				result = (int)app.atrWlk[1];
				break;
			}
			result = (hits[i] = map_hit_get(app, num, mapX, mapY));
			// The low four bits of map_dat_height hold the tile's height layer.
			int heightDiff = (int)app.map_dat_height[mapX][mapY] & 15;
			heights[i] = (int)app.gchr_height[num][(int)this.move_point_tbl[(int)vec][i]];
			// Height mismatch: a difference of exactly one layer passes only when the tile value
			// lies in [atrWlkStiStart, atrWlk[23]), and the corner then takes the tile's layer.
			// For example, corner height 2 and tile layer 3 give -1, so the value at the previous
			// position is tested instead; any larger gap blocks.
			if (heights[i] != heightDiff && ignoreHeight == 0)
			{
				heightDiff = heights[i] - heightDiff;
				if (heightDiff < 0)
				{
					hits[i] = map_hit_get(app, num, prevX / 60, prevY / 60);
					heightDiff *= -1;
				}
				if (heightDiff != 1 || hits[i] < (int)app.atrWlkStiStart || hits[i] >= (int)app.atrWlk[23])
				{
					result = (int)app.atrWlk[1];
				}
				else
				{
					heights[i] = (int)app.map_dat_height[mapX][mapY] & 15;
				}
			}
			// Character type 4 is stopped by every tile value below atrWlk[23]; the 8192 flag
			// marks this.
			if (app.gchr_char_type[num] == 4 && result < (int)app.atrWlk[23])
			{
				result |= 8192;
				break;
			}
			if (result > (int)app.atrWlk[22])
			{
				// The upper bound for the hedge range is the first nonzero of atrWlk[11],
				// atrWlk[10] and atrWlk[9].
				int hedgeLimit = (int)app.atrWlk[11];
				if (hedgeLimit == 0)
				{
					for (int k = 10; hedgeLimit == 0 && k > 8; k--)
					{
						hedgeLimit = (int)app.atrWlk[k];
					}
				}
				if (result <= hedgeLimit && app.atrCnt_hedge_hit > 0)
				{
					// A shaped-tile test returns -1 when the corner misses the solid part; masking
					// with 8192 then drops the tile value so the corner counts as free.
					if (hedge_hit_chk(app, result, (int)this.move_point_tbl[(int)vec][i], prevX, prevY, checkX, checkY, mapX, mapY) < 0)
					{
						result &= 8192;
					}
				}
				else if (result <= (int)app.atrWlk[15] && app.atrCnt_L_hit > 0)
				{
					if (L_hit_chk(app, result, (int)this.move_point_tbl[(int)vec][i], prevX, prevY, checkX, checkY, mapX, mapY) < 0)
					{
						result &= 8192;
					}
				}
				else if (result <= (int)app.atrWlk[19] && app.atrCnt_blk_hit > 0 && blk_hit_chk(app, result, (int)this.move_point_tbl[(int)vec][i], (int)x, (int)y, sizeX, sizeY, mapX, mapY) < 0)
				{
					result &= 8192;
				}
			}
			// The first blocking corner ends the scan, and the corners after it are not examined.
			if (result >= (int)app.atrWlk[1] || (result & 8192) != 0)
			{
				// For type 0 with a tile block on the first corner of a straight direction, the
				// second corner is re-tested. A character found there replaces the result with the
				// bare 8192 flag and sets ply_hit_mst.
				if (app.gchr_char_type[num] == 0 && (result & 8192) == 0 && i == 0 && vec <= 3)
				{
					checkX = (int)x;
					checkY = (int)y;
					switch (this.move_point_tbl[(int)vec][1])
					{
					case 1:
						checkX += sizeX;
						break;
					case 2:
						checkY += sizeY;
						break;
					case 3:
						checkX += sizeX;
						checkY += sizeY;
						break;
					}
					if (chr_hit_chk(app, num, (short)checkX, (short)checkY, 0) > 0)
					{
						app.ply_hit_mst = 1;
						result = 8192;
					}
					else if (gctrl_ex_worp_hit_chk(app, num, (short)checkX, (short)checkY) == 0)
					{
						result |= 8192;
					}
				}
				break;
			}
			// For type 1 characters, tiles in [atrWlk[21], atrWlk[3]] block. A cobweb record whose
			// ptn is already set makes the method return atrWlk[23] at once, skipping the final
			// mask and the height update. If ptn is still -1 and gchr_spc is 0, ptn is filled from
			// ptn_mem.
			if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 9 && app.atrWlk[21] <= result && app.atrWlk[3] > 0 && result <= (int)app.atrWlk[3])
			{
				result = (int)app.atrWlk[1];
				gameSystem.COBWEB_TCB cobweb = pos_cobweb_tcb_get(app, mapX * 60, mapY * 60);
				if (cobweb != null && cobweb.ptn_mem != -1)
				{
					if (cobweb.ptn != -1)
					{
						result = (int)app.atrWlk[23];
						return result;
					}
					if (app.gchr_spc[num] == 0)
					{
						cobweb.ptn = cobweb.ptn_mem;
					}
				}
				break;
			}
			int hitIdx;
			// chr_hit_chk mode 2 returns a character index of 0 or more when another character
			// occupies the corner.
			if ((hitIdx = chr_hit_chk(app, num, (short)checkX, (short)checkY, 2)) >= 0)
			{
				if (num == app.plyIdx && app.gchr_char_type[hitIdx] == 1)
				{
					app.ply_hit_mst = 1;
				}
				result |= 8192;
				break;
			}
			if (gctrl_ex_worp_hit_chk(app, num, (short)checkX, (short)checkY) == 0)
			{
				result |= 8192;
				break;
			}
		}
		// With no block, a walkable pair of corners on different layers returns 63 instead. Corner
		// heights are stored only when mod is 0, so other mod values only probe.
		if (result < (int)app.atrWlk[1] && (result & 8192) == 0)
		{
			for (int i = 1; i < pointCount; i++)
			{
				if (hits[0] >= (int)app.atrWlk[23] && hits[i] >= (int)app.atrWlk[23] && heights[0] != heights[i])
				{
					return 63;
				}
			}
			if (mod == 0)
			{
				for (int i = 0; i < pointCount; i++)
				{
					app.gchr_height[num][(int)this.move_point_tbl[(int)vec][i]] = (sbyte)heights[i];
				}
			}
		}
		// Clears bit 16384 of the result before returning.
		return result & -16385;
	}

	/// <summary>
	/// Sets all four stored corner heights of num to the height layer of the tile that holds pixel
	/// (x, y).
	/// </summary>
	private void gchr_hig_get(gameSystem.GameLib app, int num, short x, short y)
	{
		sbyte b = (sbyte)(app.map_dat_height[(int)x / 60][(int)y / 60] & 15);
		for (int i = 0; i < 4; i++)
		{
			app.gchr_height[num][i] = b;
		}
	}

	/// <summary>
	/// Runs talk_chk_sub with no excluded character and an automatic distance limit. On a hit, for
	/// characters 0 and 1 outside mode 99, it copies the current chr_eve_pos into that character's
	/// chr_eve_pos_fall slot.
	/// </summary>
	private int talk_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode)
	{
		int result = this.talk_chk_sub(app, num, x, y, vec, mode, -1, -1);
		if (mode != 99 && result > 0 && num < 2)
		{
			app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
			app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
		}
		return result;
	}

	private int talk_chk_sub(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode, int not_chk, int dist)
	{
		// Each row is one corner: [0] holds a tile value or character index (-1 for none), [1] and
		// [2] a position, and [3] the kind: 0 for a tile, 1 for a character, 2 for a character
		// that is worp_chr_idx.
		int[][] targets = new int[4][];
		for (int i = 0; i < 4; i++)
		{
			targets[i] = new int[4];
		}
		// Corner codes of accepted low-range tiles in acceptance order; 4 marks an unused slot.
		sbyte[] warpPoints = new sbyte[4];
		int warpPointCount = 0;
		int stairCount = 0;
		int warpCount = 0;
		int found = 0;
		int playerEffect = 0;
		int bestX = 0;
		int bestY = 0;
		int sizeX = (int)(app.gchr_atr_size_x[num] - 1);
		int sizeY = (int)(app.gchr_atr_size_y[num] - 1);
		int floorDist = -1;
		int pointCount = 2;
		int searchFlag = 0;
		// Bit 256 is removed from mode and passed on separately to gctrl_chr_idx_search.
		if ((mode & 256) != 0)
		{
			mode &= -257;
			searchFlag = 256;
		}
		// Mode 1 first advances the point by the character's speed in direction vec.
		if (mode == 1)
		{
			x = muki_pos_get2(app, 0, x, vec, (int)app.gchr_spd[num]);
			y = muki_pos_get2(app, 1, y, vec, (int)app.gchr_spd[num]);
		}
		if (num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)
		{
			playerEffect = 1;
		}
		// Modes 3 and above, flag 32768 or an active player effect switch to all four corners from
		// move_point_tbl2, with the direction taken from the low two bits of gchr_muki.
		if (mode >= 3 || (app.gchr_flg[num] & 32768) != 0 || playerEffect != 0)
		{
			pointCount = 4;
			vec = (sbyte)(app.gchr_muki[num] & 3);
			floorDist = mov_flo_dis_chk(app, num, 0, 0);
		}
		else if (vec >= 4 && mode != 0)
		{
			pointCount = 3;
		}
		for (int i = 0; i < pointCount; i++)
		{
			int checkX = (int)x;
			int checkY = (int)y;
			targets[i][0] = -1;
			warpPoints[i] = 4;
			int point = (pointCount != 4) ? ((int)this.move_point_tbl[(int)vec][i]) : ((int)this.move_point_tbl2[(int)(vec & 3)][i]);
			switch (point)
			{
			case 1:
				checkX += sizeX;
				break;
			case 2:
				checkY += sizeY;
				break;
			case 3:
				checkX += sizeX;
				checkY += sizeY;
				break;
			}
			int cellX = checkX / 60;
			int cellY = checkY / 60;
			// Corners outside the map are skipped and keep target -1.
			if (cellX < 0 || cellX >= (int)app.map_size_x || cellY < 0 || cellY >= (int)app.map_size_y)
			{
				continue;
			}
			if (mode == 3 || mode == 99)
			{
				int hit = map_hit_get(app, num, cellX, cellY);
				if (hit <= 0)
				{
					continue;
				}
				// Event tiles lie in [atrWlk[21], atrWlk[7]]; when atrWlk[7] is 0 the upper bound
				// becomes the larger of atrWlk[3] and atrWlk[5].
				bool eventTile = ((int)app.atrWlk[21] <= hit && hit <= (int)app.atrWlk[7]) || ((int)app.atrWlk[7] == 0 && (int)app.atrWlk[21] <= hit && (hit <= (int)app.atrWlk[3] || hit <= (int)app.atrWlk[5]));
				if (!eventTile)
				{
					continue;
				}
				int centerX;
				int centerY;
				// The reference point is the centre of the box, moved down a quarter of its
				// height. For a 40x40 box at (100, 200) this gives (120, 230); mode 99 measures
				// from the corner instead.
				if (mode != 99)
				{
					centerX = (int)app.gchr_x[num] + (sizeX + 1) / 2;
					centerY = (int)app.gchr_y[num] + (sizeY + 1) / 2;
				}
				else
				{
					centerX = checkX + (sizeX + 1) / 2;
					centerY = checkY + (sizeY + 1) / 2;
				}
				centerY += (sizeY + 1) / 4;
				int tileCenterY = cellY * 60 + 30;
				int distX = sub_dis_get2(app, centerX, 0, cellX * 60 + 30, 0);
				int distY = sub_dis_get2(app, 0, centerY, 0, tileCenterY);
				if (hit <= (int)app.atrWlk[3])
				{
					// For tiles up to atrWlk[3], a stair already taken at the first corner is
					// dropped when the second corner sees one of these. A positive mov_flo_dis_chk
					// result ends the scan.
					app.worp_on_flg = 1;
					if (i == 1 && stairCount > 0)
					{
						targets[0][0] = -1;
					}
					if (floorDist > 0)
					{
						break;
					}
					int limitX;
					int limitY;
					if (num < 2)
					{
						if (app.now_mov_flg > 0)
						{
							limitX = 15;
							limitY = 15;
						}
						else
						{
							limitX = 30;
							limitY = 30;
						}
					}
					else
					{
						limitX = (limitY = 30);
					}
					// The tile is accepted within 15 pixels (characters 0 and 1 while now_mov_flg
					// is set) or 30 pixels per axis, or whenever an earlier corner was accepted.
					if ((distX <= limitX && distY <= limitY) || warpCount > 0)
					{
						warpPoints[warpPointCount] = (sbyte)point;
						warpPointCount++;
						targets[i][0] = hit;
						targets[i][1] = cellX;
						targets[i][2] = cellY;
						targets[i][3] = 0;
						found = 1;
						warpCount++;
						// A player whose first accepted tile is not at corner 0 gets warpCount 2
						// from that single tile.
						if (num == app.plyIdx && i > 0 && warpCount < 2)
						{
							warpCount++;
						}
					}
				}
				else if (hit <= (int)app.atrWlk[5])
				{
					// A stair tile at the first corner of a two- or three-point scan restarts the
					// loop with four corners; i = -1 becomes 0 on continue.
					if (i == 0 && pointCount != 4)
					{
						if (vec >= 4)
						{
							vec = (sbyte)(app.gchr_muki[num] & 3);
						}
						pointCount = 4;
						i = -1;
						continue;
					}
					// Stairs count only as an unbroken run from corner 0. A gap resets the run
					// and, with no accepted warp, clears found.
					if (i == 0 || stairCount > 0)
					{
						targets[i][0] = hit;
						targets[i][1] = cellX;
						targets[i][2] = cellY;
						targets[i][3] = 0;
						found = 1;
						stairCount++;
					}
					else
					{
						if (warpCount == 0)
						{
							found = 0;
						}
						stairCount = 0;
					}
				}
				else if (hit <= (int)app.atrWlk[7])
				{
					// For tiles up to atrWlk[7], the window is 24x40 pixels in mode 3 with
					// warp_chk_flg set and 16x16 otherwise; the first match ends the scan.
					if (mode == 3 && this.warp_chk_flg != 0)
					{
						if (distX <= 24 && distY <= 40)
						{
							targets[i][0] = hit;
							targets[i][1] = cellX;
							targets[i][2] = cellY;
							targets[i][3] = 0;
							found = 1;
							break;
						}
					}
					else if (distX <= 16 && distY <= 16)
					{
						targets[i][0] = hit;
						targets[i][1] = cellX;
						targets[i][2] = cellY;
						targets[i][3] = 0;
						found = 1;
						break;
					}
				}
			}
			else if (mode != 99)
			{
				// worp_ret is set to -1 before the searches below, and the kind 2 test after them
				// compares it against -1.
				app.worp_ret = -1;
				int chr;
				// Mode 0 accepts only character types 2 and 9, other modes accept only the rest,
				// and the character must also pass chk_scr_area. Tiles without bit 8192 in modes
				// other than 0 use chr_hit_chk_sub, skipping not_chk, and index 0 never counts.
				if (mode == 0 || (app.map_data[cellX][cellY] & 8192) != 0)
				{
					if ((chr = gctrl_chr_idx_search(app, num, (short)checkX, (short)checkY, 128 | searchFlag | mode)) != -1)
					{
						if ((mode != 0 && app.gchr_char_type[chr] != 2 && app.gchr_char_type[chr] != 9) || (mode == 0 && (app.gchr_char_type[chr] == 2 || app.gchr_char_type[chr] == 9)))
						{
							if (chk_scr_area(app, chr, (int)app.gchr_x[chr], (int)app.gchr_y[chr], 0, 0))
							{
								found = 1;
								targets[i][3] = 1;
								if (app.worp_ret != -1 && app.worp_chr_idx == chr)
								{
									targets[i][3] = 2;
								}
								targets[i][0] = chr;
								targets[i][1] = checkX;
								targets[i][2] = checkY;
							}
						}
					}
				}
				else if ((chr = chr_hit_chk_sub(app, num, (short)checkX, (short)checkY, 0, 0, not_chk)) > 0)
				{
					found = 1;
					targets[i][3] = 1;
					if (app.worp_ret != -1 && app.worp_chr_idx == chr)
					{
						targets[i][3] = 2;
					}
					targets[i][0] = chr;
					targets[i][1] = checkX;
					targets[i][2] = checkY;
				}
			}
		}
		if (found <= 0)
		{
			return -1;
		}
		// When dist is -1, the limit comes from the first candidate's half sizes: a 40x40
		// character and a 60x60 tile give sub_dis_get(0, 0, 50, 50). A candidate must be strictly
		// closer than the limit or the best so far.
		int bestDist = dist;
		int best = -1;
		int bestType = -1;
		int ownX = (int)(app.gchr_x[num] + app.gchr_atr_size_x[num] / 2);
		int ownY = (int)(app.gchr_y[num] + app.gchr_atr_size_y[num] / 2);
		for (int i = 0; i < pointCount; i++)
		{
			int candidate = targets[i][0];
			if (candidate == -1)
			{
				continue;
			}
			int posX;
			int posY;
			int width;
			int height;
			// Tile candidates are measured as whole 60x60 cells, characters by their object
			// position and size.
			if (mode == 99 || mode == 3 || targets[i][3] == 0)
			{
				posX = targets[i][1] * 60;
				posY = targets[i][2] * 60;
				width = 60;
				height = 60;
			}
			else
			{
				posX = (int)app.gchr_object_x[candidate];
				posY = (int)app.gchr_object_y[candidate];
				width = (int)app.gchr_atr_size_x[candidate];
				height = (int)app.gchr_atr_size_y[candidate];
			}
			if (bestDist == -1)
			{
				int halfX = (int)(app.gchr_atr_size_x[num] / 2) + width / 2;
				int halfY = (int)(app.gchr_atr_size_y[num] / 2) + height / 2;
				bestDist = sub_dis_get(app, 0, 0, halfX, halfY);
			}
			int curDist = sub_dis_get(app, ownX, ownY, posX + width / 2, posY + height / 2);
			if (curDist >= 0 && curDist < bestDist)
			{
				bestDist = curDist;
				best = candidate;
				bestType = targets[i][3];
				if (mode == 3)
				{
					app.chr_eve_pos_x = (short)posX;
					app.chr_eve_pos_y = (short)posY;
				}
				bestX = posX;
				bestY = posY;
			}
		}
		if (mode == 3 || mode == 99)
		{
			if (best <= (int)app.atrWlk[3])
			{
				if (cobweb_pos_chk(app, bestX, bestY) != -1)
				{
					return -1;
				}
				if (mode == 3)
				{
					// In mode 3, four or more accepted tiles put the event position on the
					// character. Two tiles with recorded corners snap one axis to a tile edge
					// chosen by ChrVerticalCheckTable. For example, case 0 with gchr_x 100 and
					// sizeX 39 gives 139/60*60 = 120.
					if (warpCount >= 4)
					{
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
					}
					else if (warpCount > 1 && warpPoints[0] < 4 && warpPoints[1] < 4)
					{
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
						int side = (int)this.ChrVerticalCheckTable[(int)warpPoints[0]][(int)warpPoints[1]];
						switch (side)
						{
						case 0:
							app.chr_eve_pos_x = (short)((app.gchr_x[num] + sizeX) / 60 * 60);
							break;
						case 1:
							app.chr_eve_pos_y = (short)(app.gchr_y[num] / 60 * 60);
							break;
						case 2:
							app.chr_eve_pos_x = (short)(app.gchr_x[num] / 60 * 60);
							break;
						case 3:
							app.chr_eve_pos_y = (short)((app.gchr_y[num] + sizeY) / 60 * 60);
							break;
						}
					}
				}
			}
			else if (best <= (int)app.atrWlk[5])
			{
				// Stairs are kept only if enough corners were stair tiles: 4 for vec 0 or 2, 2 for
				// any other direction.
				if (vec != 2 && vec != 0)
				{
					if (stairCount < 2)
					{
						best = -1;
					}
				}
				else if (stairCount < 4)
				{
					best = -1;
				}
			}
		}
		else if (best != -1 && bestType > 0)
		{
			if (app.gchr_char_type[best] == 2 || app.gchr_char_type[best] == 9)
			{
				// Reaching a type 2 or 9 character with move type 5 sets flag 32768 on the player,
				// which makes later calls scan all four corners.
				if (app.gchr_move_type[best] == 5)
				{
					if (num == app.plyIdx)
					{
						app.gchr_flg[num] |= 32768;
					}
				}
				else if (bestType == 2)
				{
					// Kind 2 targets are kept only when the caller's centre lies within the
					// target's half size. A 40-wide target at x=200 has centre 220; a caller
					// centre of 245 is 25 away, more than 20, so it is rejected.
					int halfW = (int)(app.gchr_atr_size_x[best] / 2);
					int halfH = (int)(app.gchr_atr_size_y[best] / 2);
					int targetX = (int)app.gchr_x[best] + halfW;
					int targetY = (int)app.gchr_y[best] + halfH;
					int diffX = ownX - targetX;
					if (diffX < 0)
					{
						diffX *= -1;
					}
					int diffY = ownY - targetY;
					if (diffY < 0)
					{
						diffY *= -1;
					}
					if (diffX > halfW || diffY > halfH)
					{
						best = -1;
					}
				}
			}
			else if (app.gchr_char_type[best] != 1 && bestDist > (int)app.gchr_atr_size_x[best] + 7 && bestDist > (int)app.gchr_atr_size_y[best] + 7 && app.gchr_weight[best] % 10 == 0)
			{
				best = -1;
			}
		}
		return best;
	}

	/// <summary>
	/// Checks the four corners from move_point_tbl2 against the low 12 bits of map_data, which must
	/// lie inside the map. It returns 1 when flg is 1 and all four corners are stair tiles, or when
	/// flg is 2 and a tile lies in (atrWlk[5], atrWlk[7]] while the low byte of atrWlk[7] is not
	/// 255.
	/// </summary>
	private int map_floor_chk(gameSystem.GameLib app, int num, int x, int y, int vec, int flg)
	{
		int stairCount = 0;
		int sizeX = (int)(app.gchr_atr_size_x[num] - 1);
		int sizeY = (int)(app.gchr_atr_size_y[num] - 1);
		for (int i = 0; i < 4; i++)
		{
			int checkX = x;
			int checkY = y;
			switch (this.move_point_tbl2[vec & 3][i])
			{
			case 1:
				checkX += sizeX;
				break;
			case 2:
				checkY += sizeY;
				break;
			case 3:
				checkX += sizeX;
				checkY += sizeY;
				break;
			}
			int tile = (int)app.map_data[checkX / 60][checkY / 60] & 4095;
			if (((int)app.atrWlk[21] <= tile && tile <= (int)app.atrWlk[7]) || ((int)app.atrWlk[7] == 0 && (int)app.atrWlk[21] <= tile && tile <= (int)app.atrWlk[3]))
			{
				if (tile > (int)app.atrWlk[3])
				{
					if (tile <= (int)app.atrWlk[5])
					{
						stairCount++;
						if (flg == 1 && stairCount >= 4)
						{
							return 1;
						}
					}
					else if (((int)app.atrWlk[7] & 255) != 255 && tile <= (int)app.atrWlk[7] && flg == 2)
					{
						return 1;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// The swaps order each axis so that sou to dis is the span the corner covers between its old
	/// and new positions. Hits up to atrWlk[8], [9], [10] and [11] use, in turn, the top 15-pixel
	/// band, the lower half, the left 15-pixel band and the right half of the tile. For a tile at
	/// row 2 (mapY 120), a span from 140 to 150 misses the band 120 to 135, yet a corner with bit 2
	/// set and 5 pixels past the band stays solid. It returns -1 for a miss, otherwise toti.
	/// </summary>
	private int hedge_hit_chk(gameSystem.GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
	{
		if (souX > disX)
		{
			int tmp = disX;
			disX = souX;
			souX = tmp;
		}
		if (souY > disY)
		{
			int tmp = disY;
			disY = souY;
			souY = tmp;
		}
		mapX *= 60;
		mapY *= 60;
		if (toti <= (int)app.atrWlk[8] && app.atrWlkCnt[8] > 0)
		{
			if (souY > mapY + 15 || disY < mapY)
			{
				if ((point & 2) == 0 || souY - (mapY + 15) > 60)
				{
					return -1;
				}
			}
		}
		else if (toti <= (int)app.atrWlk[9] && app.atrWlkCnt[9] > 0)
		{
			if (souY > mapY + 60 || disY < mapY + 30)
			{
				if ((point & 2) == 2 || mapY + 30 - souY > 60)
				{
					return -1;
				}
			}
		}
		else if (toti <= (int)app.atrWlk[10] && app.atrWlkCnt[10] > 0)
		{
			if (souX > mapX + 15 || disX < mapX)
			{
				if ((point & 1) == 0 || souX - (mapX + 15) > 60)
				{
					return -1;
				}
			}
		}
		else if (toti <= (int)app.atrWlk[11] && app.atrWlkCnt[11] > 0 && (souX > mapX + 60 || disX < mapX + 30) && ((point & 1) == 1 || mapX + 30 - souX > 60))
		{
			return -1;
		}
		return toti;
	}

	/// <summary>
	/// Corner shapes that join a top or lower-half band with a left or right band chosen by
	/// atrWlk[12] or atrWlk[14]. It returns -1 only when the corner's span misses both the vertical
	/// and the horizontal band, otherwise toti.
	/// </summary>
	private int L_hit_chk(gameSystem.GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
	{
		if (souX > disX)
		{
			int tmp = disX;
			disX = souX;
			souX = tmp;
		}
		if (souY > disY)
		{
			int tmp = disY;
			disY = souY;
			souY = tmp;
		}
		mapX *= 60;
		mapY *= 60;
		if (toti <= (int)app.atrWlk[13] && app.atrWlkCnt[13] > 0)
		{
			if (souY > mapY + 15 || disY < mapY)
			{
				if ((point & 2) == 0 || souY - (mapY + 15) > 60)
				{
					if (toti <= (int)app.atrWlk[12])
					{
						if (souX > mapX + 15 || disX < mapX)
						{
							if ((point & 1) == 0 || souX - (mapX + 15) > 60)
							{
								return -1;
							}
						}
					}
					else if (souX > mapX + 60 || disX < mapX + 30)
					{
						if ((point & 1) == 1 || mapX + 30 - souX > 60)
						{
							return -1;
						}
					}
				}
			}
		}
		else if (toti <= (int)app.atrWlk[15] && app.atrWlkCnt[15] > 0 && (souY > mapY + 60 || disY < mapY + 30))
		{
			if ((point & 2) == 2 || mapY + 30 - souY > 60)
			{
				if (toti <= (int)app.atrWlk[14])
				{
					if (souX > mapX + 15 || disX < mapX)
					{
						if ((point & 1) == 0 || souX - (mapX + 15) > 60)
						{
							return -1;
						}
					}
				}
				else if (souX > mapX + 60 || disX < mapX + 30)
				{
					if ((point & 1) == 1 || mapX + 30 - souX > 60)
					{
						return -1;
					}
				}
			}
		}
		return toti;
	}

	/// <summary>
	/// Tests the whole box, with sizes one less than the real ones, against one corner square of
	/// the tile: top-left 0 to 15, top-right 30 to 60, bottom-left or bottom-right. It returns -1
	/// when they do not overlap.
	/// </summary>
	private int blk_hit_chk(gameSystem.GameLib app, int toti, int point, int x, int y, int sizX, int sizY, int mapX, int mapY)
	{
		mapX *= 60;
		mapY *= 60;
		if (toti <= (int)app.atrWlk[16] && app.atrWlkCnt[16] > 0)
		{
			if (x > mapX + 15 || x + sizX < mapX || y > mapY + 15 || y + sizY < mapY)
			{
				return -1;
			}
		}
		else if (toti <= (int)app.atrWlk[17] && app.atrWlkCnt[17] > 0)
		{
			if (x > mapX + 60 || x + sizX < mapX + 30 || y > mapY + 15 || y + sizY < mapY)
			{
				return -1;
			}
		}
		else if (toti <= (int)app.atrWlk[18] && app.atrWlkCnt[18] > 0)
		{
			if (x > mapX + 15 || x + sizX < mapX || y > mapY + 60 || y + sizY < mapY + 30)
			{
				return -1;
			}
		}
		else if (toti <= (int)app.atrWlk[19] && app.atrWlkCnt[19] > 0 && (x > mapX + 60 || x + sizX < mapX + 30 || y > mapY + 60 || y + sizY < mapY + 30))
		{
			return -1;
		}
		return toti;
	}

	/// <summary>
	/// Looks for a jump by the player in direction vec, returning -1 at once for player 0 while
	/// ply_efe_num is 0 or more.
	/// </summary>
	private int ply_jump_chk(gameSystem.GameLib app, int x, int y, sbyte vec)
	{
		int[] heights = new int[2];
		int result = -1;
		if (app.plyIdx == 0 && app.ply_efe_num >= 0)
		{
			return -1;
		}
		int sizeX = (int)(app.gchr_atr_size_x[app.plyIdx] - 1);
		int sizeY = (int)(app.gchr_atr_size_y[app.plyIdx] - 1);
		int posX = 0;
		int posY = 0;
		int jumpCount = 0;
		// The units digit counts corners that found a lower landing beyond a raised tile, and the
		// tens digit counts corners whose stored height is above the tile they face.
		int stepFlags = 0;
		for (int i = 0; i < 2; i++)
		{
			int checkX = x;
			int checkY = y;
			int step = 1;
			jumpCount = 1;
			switch (this.move_point_tbl[(int)vec][i])
			{
			case 1:
				checkX += sizeX;
				break;
			case 2:
				checkY += sizeY;
				break;
			case 3:
				checkX += sizeX;
				checkY += sizeY;
				break;
			}
			int cellX = checkX / 60;
			int cellY = checkY / 60;
			posX = checkX;
			posY = checkY;
			if (checkX < 0 || checkY < 0 || map_over_chk(app, app.plyIdx, cellX, cellY))
			{
				break;
			}
			int tile = (int)app.map_data[cellX][cellY] & 4095;
			// Returns -2 when atrWlk[20] is 599, when the tile value is above atrWlk[20], or in
			// even directions on any tile from atrWlk[1] up.
			if ((int)app.atrWlk[20] == 599 || tile > (int)app.atrWlk[20] || ((vec & 1) == 0 && tile >= (int)app.atrWlk[1]))
			{
				result = -2;
				break;
			}
			int heightDiff = (int)app.map_dat_height[cellX][cellY] & 15;
			heights[i] = (int)app.gchr_height[app.plyIdx][(int)this.move_point_tbl[(int)vec][i]];
			if (heights[i] != heightDiff)
			{
				heightDiff = heights[i] - heightDiff;
				if (heightDiff < 0)
				{
					if ((vec & 1) == 1 && tile >= (int)app.atrWlk[1] && tile <= (int)app.atrWlk[20])
					{
						// Probes one and then two tiles ahead of the object position, with the
						// second corner shifted by jmp_chk_hosei_tbl. Blocking tiles up to
						// atrWlk[20] may be crossed, but at most two steps. A free tile lower than
						// the corner counts as a landing; a free tile at the same level or higher
						// gives -1.
						while (true)
						{
							result = 0;
							int baseX = (int)app.gchr_object_x[app.plyIdx];
							int baseY = (int)app.gchr_object_y[app.plyIdx];
							if (i > 0)
							{
								baseX += (int)this.jmp_chk_hosei_tbl[(int)vec][0];
								baseY += (int)this.jmp_chk_hosei_tbl[(int)vec][1];
							}
							posX = muki_pos_get(app, 0, (short)baseX, vec, 60 * step);
							posY = muki_pos_get(app, 1, (short)baseY, vec, 60 * step);
							cellX = posX / 60;
							cellY = posY / 60;
							if (posX < 0 || posY < 0 || map_over_chk(app, app.plyIdx, cellX, cellY))
							{
								result = -2;
								break;
							}
							tile = (int)app.map_data[cellX][cellY] & 4095;
							if (tile >= (int)app.atrWlk[1])
							{
								if (tile <= (int)app.atrWlk[20])
								{
									step++;
									if (step <= 2)
									{
										continue;
									}
								}
								result = -2;
								break;
							}
							if (heights[i] - ((int)app.map_dat_height[cellX][cellY] & 15) > 0)
							{
								stepFlags++;
								break;
							}
							result = -1;
							break;
						}
						if (result < 0)
						{
							break;
						}
						posX = muki_pos_get(app, 0, (short)checkX, vec, 60 * (step - 1));
						posY = muki_pos_get(app, 1, (short)checkY, vec, 60 * (step - 1));
						// Once both corners have found a landing, the jump length becomes the
						// steps taken and the result is 1.
						if (stepFlags % 10 == 2)
						{
							jumpCount = step;
							result = 1;
						}
					}
					else
					{
						result = -1;
						break;
					}
				}
				else
				{
					if (stepFlags / 10 == 1)
					{
						result = 2;
					}
					stepFlags += 10;
				}
			}
			// Samples four points 15 pixels apart from the landing position, and any character
			// there gives -3.
			for (int j = 0; j < 4; j++)
			{
				checkX = muki_pos_get(app, 0, (short)posX, vec, 15 * j);
				checkY = muki_pos_get(app, 1, (short)posY, vec, 15 * j);
				if (chr_hit_chk(app, app.plyIdx, (short)checkX, (short)checkY, 0) >= 0)
				{
					result = -3;
					break;
				}
			}
			if (result == -3)
			{
				break;
			}
		}
		if (result == 2 && heights[0] != heights[1])
		{
			result = -1;
		}
		if (result > 0)
		{
			// The destination is the object position moved 60 pixels per jumpCount along vec,
			// stored in slot (plyIdx + 1) * 2.
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2] = muki_pos_get(app, 0, app.gchr_object_x[app.plyIdx], vec, 60 * jumpCount);
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = muki_pos_get(app, 1, app.gchr_object_y[app.plyIdx], vec, 60 * jumpCount);
		}
		return result;
	}

	/// <summary>
	/// When chr_throw_chk_sub returns 1, throw_chk_pos is copied into ply_act_mov_pos. Characters 0
	/// and 1 use slot (num + 1) * 2, so num 1 writes indices 4 and 5; all others write indices 0
	/// and 1.
	/// </summary>
	private int chr_throw_chk(gameSystem.GameLib app, int num, int masu, int ofsy)
	{
		int result = this.chr_throw_chk_sub(app, num, masu, ofsy, app.plyIdx);
		if (result == 1)
		{
			if (num < 2)
			{
				app.ply_act_mov_pos[(num + 1) * 2] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1];
			}
			else
			{
				app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
			}
		}
		return result;
	}
}
