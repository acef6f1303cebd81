public partial class gameSystem
{
/// <summary>
/// Walks a thrown character or object forward from the owner `oya` in the owner's facing direction
/// and looks for where it lands. The start is the owner's object position, snapped to the
/// `KEY_DIR_18` grid and shifted by `ofsy`. Each step moves a further `KEY_DIR_3` units, up to
/// `masu` map cells of 60 units. At each step it probes two corners of `num`'s box against map
/// edges, wall attributes, other characters and height changes. It returns 1 and fills
/// `throw_chk_pos`, or returns a negative code.
/// </summary>
int chr_throw_chk_sub(GameLib app, int num, int masu, int ofsy, int oya)
{
int dir, chkX, chkY, baseX, baseY, posX, posY, lastX, lastY, sizeX, sizeY, mapX, mapY, wallLimit, extraStep, pt, dist, result, step, flatCnt, stepMax, heightDiff, stopCode;
int[] height = new int[2];
int[] prevHeight = new int[2];
int[] atr = new int[2];
int[] hitState = new int[2];
posX = posY = 0;
result = 0;
wallLimit = flatCnt = extraStep = stopCode = heightDiff = 0;
dir = app.gchr_muki[oya];
sizeX = app.gchr_atr_size_x[num] - 1;
sizeY = app.gchr_atr_size_y[num] - 1;
int modX, modY, restX, restY;
int startX = app.gchr_object_x[oya];
int startY = app.gchr_object_y[oya];
int grid = KEY_DIR_18;
// `modX` is the distance past the lower grid line and `restX` the distance to the next one. The
// start snaps to whichever is nearer; with a grid of 20 and `startX` 47, `modX` is 7 and `restX`
// is 13, so `startX` becomes 40. The absolute values cover negative coordinates, because C#
// division truncates toward zero.
modX = startX - startX / grid * grid;
if (modX < 0)
{
modX *= -1;
}
restX = (startX / grid + 1) * grid - startX;
if (restX < 0)
{
restX *= -1;
}
if (modX < restX)
{
if (modX < grid)
{
startX = startX / grid * grid;
}
}
else
{
if (restX < grid)
{
startX = (startX + grid - 1) / grid * grid;
}
}
lastX = startX;
startY += ofsy;
modY = startY - startY / grid * grid;
if (modY < 0)
{
modY *= -1;
}
restY = (startY / grid + 1) * grid - startY;
if (restY < 0)
{
restY *= -1;
}
if (modY < restY)
{
if (modY < grid)
{
startY = startY / grid * grid;
}
}
else
{
if (restY < grid)
{
startY = (startY + grid - 1) / grid * grid;
}
}
lastY = startY;
// With no cells to travel, `num` 0 and 1 and the bomb character land on the owner's current
// `gchr_x`/`gchr_y` without probing. Any other `num` still runs the loop, but its distance is
// clamped to 0.
if (masu == 0)
{
if (num < 2 || app.bomb_chr_idx != -1 && num == app.bomb_chr_idx)
{
app.throw_chk_pos[0] = app.gchr_x[oya];
app.throw_chk_pos[1] = app.gchr_y[oya];
return 1;
}
}
// `stepMax` is the loop bound, and every stop condition lowers it to the current step so the loop
// ends once that step's bookkeeping is done. For example, `masu` 2 allows 14 steps.
stepMax = masu * 6 + 2;
for (step = 0; step < stepMax; step++)
{
// `extraStep` adds distance without using up steps; see the direction 1/3 case near the end of the
// loop.
dist = KEY_DIR_3 * (step + extraStep);
if (dist >= masu * 60)
{
dist = masu * 60;
}
posX = muki_pos_get(app, 0, (short)startX, (sbyte)dir, dist);
posY = muki_pos_get(app, 1, (short)startY, (sbyte)dir, dist);
int hitChr;
stopCode = 0;
hitState[1] = 0;
hitState[0] = 0;
pt = 0;
// Probes the two leading corners named by `move_point_tbl[dir]`: 0 is top-left, 1 adds the width,
// 2 adds the height and 3 adds both. `baseX`/`baseY` hold the same corner at the last accepted
// position, which the hedge and L checks compare against.
for (; pt < 2; pt++)
{
chkX = posX;
chkY = posY;
baseX = lastX;
baseY = lastY;
switch (move_point_tbl[dir][pt])
{
case 1:
chkX += sizeX;
baseX += sizeX;
break;
case 2:
chkY += sizeY;
baseY += sizeY;
break;
case 3:
chkX += sizeX;
chkY += sizeY;
baseX += sizeX;
baseY += sizeY;
break;
}
mapX = chkX / 60;
mapY = chkY / 60;
// Leaving the map before any `extraStep` was taken breaks out with `pt` below 2, so the method
// returns -1 at once. Later it only ends the walk. The `continue` skips the height test for that
// corner.
if (chkX < 0 || chkY < 0 || map_over_chk(app, num, mapX, mapY))
{
if (extraStep == 0)
{
hitState[pt] = result = -1;
break;
}
stepMax = step;
stopCode = -1;
continue;
}
else
{
// Attributes above `atrWlk[KEY_DIR_8]` block (-2), unless the hedge, L-shape or block sub-check
// for the attribute's band returns negative, which clears the hit.
atr[pt] = app.map_data[mapX][mapY] & 4095;
if (atr[pt] > app.atrWlk[KEY_DIR_8])
{
hitState[pt] = -2;
if (atr[pt] > app.atrWlk[KEY_DIR_10])
{
if (atr[pt] <= app.atrWlk[11])
{
if (hedge_hit_chk(app, atr[pt], move_point_tbl[dir][pt], baseX, baseY, chkX, chkY, mapX, mapY) < 0)
{
hitState[pt] = 0;
}
}
else
{
if (atr[pt] <= app.atrWlk[KEY_DIR_3])
{
if (L_hit_chk(app, atr[pt], move_point_tbl[dir][pt], baseX, baseY, chkX, chkY, mapX, mapY) < 0)
{
hitState[pt] = 0;
}
}
else
{
if (atr[pt] <= app.atrWlk[KEY_DIR_7] && blk_hit_chk(app, atr[pt], move_point_tbl[dir][pt], posX, posY, sizeX, sizeY, mapX, mapY) < 0)
{
hitState[pt] = 0;
}
}
}
}
if (hitState[pt] < 0)
{
stepMax = step;
stopCode = -1;
}
}
// From step 1 on, a character under the probed corner stops the walk with -2. For `num` 2 and up,
// the owner, `ply_sub_num` and characters of type 1 are ignored.
if (num >= 2)
{
if (step > 0)
{
hitChr = chr_hit_chk_throw(app, num, (short)chkX, (short)chkY, 1);
if (hitChr >= 0 && hitChr != oya && hitChr != app.ply_sub_num && app.gchr_char_type[hitChr] != 1)
{
stepMax = step;
stopCode = -2;
}
}
}
else
{
if (step > 0 && chr_hit_chk_throw(app, num, (short)chkX, (short)chkY, 1) >= 0)
{
stepMax = step;
stopCode = -2;
}
}
// The tile height is compared with the owner's stored height for the same corner index (see
// `chr_height_set`). Once `heightDiff` is 888, no further height changes are examined.
height[pt] = app.map_dat_height[mapX][mapY] & KEY_DIR_3;
if (height[pt] != app.gchr_height[oya][move_point_tbl[dir][pt]] && heightDiff != 888 && hitState[pt] >= 0 && stopCode >= 0)
{
heightDiff = height[pt] - app.gchr_height[oya][move_point_tbl[dir][pt]];
if (heightDiff > 0)
{
// A rise onto an attribute in the `atrWlk[1]`..`atrWlk[KEY_DIR_8]` band is marked 99 when the
// direction is odd and at least 6 steps remain; otherwise it stops with -3. On other attributes, a
// one-level rise on step 0 or 1 is allowed and marked 888; anything else stops with -4.
if (atr[pt] >= app.atrWlk[1] && atr[pt] <= app.atrWlk[KEY_DIR_8])
{
if (stepMax - step >= 6 && (dir & 1) == 1)
{
hitState[pt] = 99;
}
else
{
stepMax = step;
stopCode = -3;
}
}
else
{
if (step > 1 || heightDiff != 1)
{
stepMax = step;
stopCode = -4;
}
}
if (heightDiff == 1)
{
hitState[pt] = 888;
}
}
else
{
// For a lower tile, entering a new cell whose height differs from the previous cell's height for
// this corner stops the walk (-5) when fewer than 6 steps remain. `oldMapX`/`oldMapY` persist in
// `app` across calls, but `prevHeight` starts at 0 on each call.
if (app.oldMapX[pt] != mapX || app.oldMapY[pt] != mapY)
{
if (prevHeight[pt] != height[pt] && stepMax - step < 6)
{
stepMax = step;
stopCode = -5;
}
app.oldMapX[pt] = mapX;
app.oldMapY[pt] = mapY;
prevHeight[pt] = height[pt];
flatCnt = 0;
}
hitState[pt] = 999;
}
}
}
}
// `pt` stays below 2 only after the out-of-map break, where `hitState[pt]` is -1.
if (pt < 2)
{
return hitState[pt];
}
// `wallLimit` drops by one when the walk is still clear and either corner's attribute lies below
// `atrWlk[KEY_DIR_11]`. The check below uses it to decide whether uneven corners end the walk.
wallLimit = app.atrWlk[KEY_DIR_11];
if (stopCode >= 0)
{
if (atr[0] < app.atrWlk[KEY_DIR_11] || atr[1] < app.atrWlk[KEY_DIR_11])
{
wallLimit = app.atrWlk[KEY_DIR_11] - 1;
}
}
if (stopCode >= 0)
{
if (hitState[0] == 888 || hitState[1] == 888)
{
heightDiff = 888;
}
}
if (hitState[0] == 999 || hitState[1] == 999)
{
flatCnt++;
}
bool keepLast = false;
// When the two corners sit at different heights near the end of the walk, or both are below
// `atrWlk[KEY_DIR_11]`, the walk either ends at the last accepted spot (-4 if a one-level rise was
// seen) or keeps that spot unchanged for this step.
if (height[0] != height[1])
{
if (stepMax - step < 6 || atr[0] < app.atrWlk[KEY_DIR_11] && atr[1] < app.atrWlk[KEY_DIR_11])
{
if (wallLimit == app.atrWlk[KEY_DIR_11] || heightDiff == 888)
{
posX = lastX;
posY = lastY;
if (heightDiff == 888)
{
result = -4;
}
break;
}
keepLast = true;
}
}
if (!keepLast)
{
// After any stop, the landing point falls back to the last accepted position. The loop then ends
// on its own, because `stepMax` equals `step`.
if (stopCode < 0)
{
posX = lastX;
posY = lastY;
if (heightDiff == 888)
{
heightDiff = 0;
result = -4;
break;
}
}
else
{
if (height[0] == height[1] && hitState[0] != 99 && hitState[1] != 99)
{
// A level position is accepted only while `flatCnt` is 0 or once it reaches 6. Entering a lower
// cell resets `flatCnt`, and the same step raises it to 1, so five more lowered steps must pass
// before the spot is taken.
if (flatCnt == 0 || flatCnt >= 6)
{
lastX = posX;
lastY = posY;
}
}
}
}
if (hitState[0] == 99 || hitState[1] == 99)
{
// Repeating the same step index with one more `extraStep` pushes the probe one `KEY_DIR_3` further
// without using up the step count.
if (dir == 1 || dir == 3)
{
extraStep++;
stepMax--;
step--;
}
}
else
{
// After a one-level rise, the walk is capped at 7 steps.
if (heightDiff == 888)
{
stepMax = 7;
}
}
}
if (result < 0)
{
return result;
}
// Fails with -5 when the allowed travel was under one 60-unit cell, or when the landing point is
// the owner's own spot.
if (stepMax * KEY_DIR_3 < 60)
{
return -5;
}
if (posX == app.gchr_object_x[oya] && posY == app.gchr_object_y[oya])
{
return -5;
}
app.throw_chk_pos[0] = (short)posX;
app.throw_chk_pos[1] = (short)posY;
return 1;
}

/// <summary>
/// Clears the two corner cell records that `chr_throw_chk_sub` keeps across calls, and the six
/// `ply_act_mov_sub` entries.
/// </summary>
void ply_status_init(GameLib app)
{
int idx = 0;
for(;idx<0x2;)
{
app.oldMapX[idx] = app.oldMapY[idx] = 0;
++idx;
}
idx = 0;
for(;idx<0x6;)
{
app.ply_act_mov_sub[idx] = 0;
++idx;
}
}

bool psh_chk(GameLib app, int num)
{
return true;
}

int chr_hit_chk(GameLib app, int num, short x, short y, int mod)
{
return chr_hit_chk_sub(app, num, x, y, mod, 0, -1);
}

/// <summary>
/// Same as `chr_hit_chk`, but the throw form scans from the last character backward and ignores
/// characters of move type 9.
/// </summary>
int chr_hit_chk_throw(GameLib app, int num, short x, short y, int mod)
{
return chr_hit_chk_sub(app, num, x, y, mod, 1, -1);
}

/// <summary>
/// Returns the index of the first character whose box contains the point (`x`, `y`), or -1 when
/// there is none. The box test is half-open: left and top edges count, right and bottom edges do
/// not.
/// </summary>
int chr_hit_chk_sub(GameLib app, int num, short x, short y, int mod, int chk_mode, int not_chk)
{
int idx, corrX, corrY, last, start, end, stepDir;
int forward = 1;
// While the airship offset is positive, the player never hits anything.
if (app.air_ship_ofy > 0 && num == app.plyIdx)
{
return -1;
}
if (chk_mode == 1)
{
forward = 0;
}
if (forward == 0)
{
start = app.eveChrCnt - 1;
end = 0;
stepDir = -1;
last = start;
}
else
{
start = 0;
end = app.eveChrCnt - 1;
stepDir = 1;
last = end;
}
// A character of move type 11 checks only indices 1 and 0, in that order.
if (app.gchr_move_type[num] == 11)
{
start = 1;
end = 0;
stepDir = -1;
last = start;
}
// The non-short-circuit `|` joins two tests, and only the one matching `stepDir` can be true.
for (idx = start; (stepDir > 0 && !(idx > end)) | (stepDir < 0 && !(idx < end)); idx += stepDir)
{
if (idx == not_chk)
{
continue;
}
if (app.gchr_move_type[idx] == 9 && chk_mode != 0)
{
continue;
}
if (idx == num || idx == app.ply_act_num || (num == app.ply_sub_num && idx == app.plyIdx || HasPlayerNpc(app) != 0 && ply_npc_get(app) == idx && num == app.plyIdx))
{
continue;
}
// The sub player is skipped unless `num` has move type 5 or character type 4, or `mod` is neither
// 0 nor 2 while bit 2 of `scr_hensu[1394]` is set.
if (idx == app.ply_sub_num && app.gchr_move_type[num] != 5 && app.gchr_char_type[num] != 4 && (mod == 0 || mod == 2 || (app.scr_hensu[1394] & 2) == 0))
{
continue;
}
if ((app.gchr_flg[num] & 131072) == 0 || app.gchr_bur_chr[num] != idx)
{
if ((app.gchr_flg2[num] & 128) == 0)
{
// When the last scanned index is 1, the screen-area, life and flag checks are skipped.
if (last == 1 || chk_scr_area(app, idx, app.gchr_x[idx], app.gchr_y[idx], KEY_ALL_WORK_IDX, 0) && gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_20) == 0 && (app.gchr_flg2[idx] & 128) == 0)
{
corrX = corrY = 0;
// For move type 9, `bos_correc_pos` supplies a point 60 units back along the movement axis, which
// is tested as well; 0 means no such point.
if (app.gchr_move_type[num] == 9)
{
corrX = bos_correc_pos(app, num, 0, x);
corrY = bos_correc_pos(app, num, 1, y);
if (corrX != 0)
{
if (corrX >= app.gchr_x[idx] && corrX < app.gchr_x[idx] + app.gchr_atr_size_x[idx] && y >= app.gchr_y[idx] && y < app.gchr_y[idx] + app.gchr_atr_size_y[idx])
{
break;
}
}
else
{
if (corrY != 0 && x >= app.gchr_x[idx] && x < app.gchr_x[idx] + app.gchr_atr_size_x[idx] && corrY >= app.gchr_y[idx] && corrY < app.gchr_y[idx] + app.gchr_atr_size_y[idx])
{
break;
}
}
}
if (app.gchr_char_type[idx] != 2 && app.gchr_char_type[idx] != 9 && x >= app.gchr_x[idx] && x < app.gchr_x[idx] + app.gchr_atr_size_x[idx] && y >= app.gchr_y[idx] && y < app.gchr_y[idx] + app.gchr_atr_size_y[idx])
{
bool sameHeight = false;
// If either character has the `SYS_KEY_BUTTON_OFF` flag, they only collide when some corner height
// of one equals some corner height of the other, checking all 16 pairs.
if ((app.gchr_flg2[num] & SYS_KEY_BUTTON_OFF) != 0 || (app.gchr_flg2[idx] & SYS_KEY_BUTTON_OFF) != 0)
{
for (int corner = 0; corner < 4; corner++)
{
for (int other = 0; other < 4; other++)
{
if (app.gchr_height[num][corner] == app.gchr_height[idx][other])
{
sameHeight = true;
}
}
}
}
else
{
sameHeight = true;
}
if (sameHeight && (app.gchr_image_num[idx] != 0 || app.gchr_char_type[idx] == 3 || nul_floor_chk(app, app.gchr_x[idx], app.gchr_y[idx])))
{
break;
}
}
else
{
// Character types 2 and 9 can be hit only by a type-1 character checking with `mod` 2.
if (app.gchr_char_type[num] == 1 && mod == 2 && ((app.gchr_char_type[idx] == 2 || app.gchr_char_type[idx] == 9) && (x >= app.gchr_x[idx] && x < app.gchr_x[idx] + app.gchr_atr_size_x[idx] && y >= app.gchr_y[idx] && y < app.gchr_y[idx] + app.gchr_atr_size_y[idx])))
{
break;
}
}
}
}
}
}
// A forward scan that finds nothing leaves `idx` at `end + 1`, which is turned into -1. A backward
// scan already stops at -1.
if (stepDir > 0 && idx > end)
{
idx = -1;
}
return idx;
}

/// <summary>
/// Returns the last-indexed living, visible character whose box overlaps `num`'s box placed at
/// (`x`, `y`), or -1. The strict comparisons mean boxes that only share an edge do not overlap.
/// </summary>
int chr_hit_chk2(GameLib app, int num, int x, int y)
{
int idx;
int right = x + app.gchr_atr_size_x[num];
int bottom = y + app.gchr_atr_size_y[num];
idx = app.eveChrCnt - 1;
for(; idx >= 0; idx--)
{
if (idx == num || idx == app.ply_act_num || idx == app.ply_sub_num)
{
continue;
}
if (gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_20) == 0 && app.gchr_char_type[idx] != 2 && app.gchr_char_type[idx] != 9)
{
int otherRight = app.gchr_x[idx] + app.gchr_atr_size_x[idx];
int otherBottom = app.gchr_y[idx] + app.gchr_atr_size_y[idx];
if (x < otherRight && right > app.gchr_x[idx] && y < otherBottom && bottom > app.gchr_y[idx])
{
break;
}
}
}
return idx;
}

int chr_area_hit_chk(GameLib app, int num, int x, int y, int chk, int par)
{
int centerX, centerY, otherX, otherY, dist, range;
int result = -1;
if (gchr_chk_life(app, chk) && (app.gchr_flg[chk] & KEY_DIR_20) == 0 && app.gchr_char_type[chk] != 2 && app.gchr_char_type[chk] != 9)
{
// The reach is the mean width of the two boxes scaled by `par` percent. For example, widths 40 and
// 60 give 50, and `par` 80 makes it 40. `sub_dis_get` measures from centre to centre.
range = (app.gchr_atr_size_x[num] + app.gchr_atr_size_x[chk]) / 2;
range = range * par / 100;
centerX = x + app.gchr_atr_size_x[num] / 2;
centerY = y + app.gchr_atr_size_y[num] / 2;
otherX = app.gchr_x[chk] + app.gchr_atr_size_x[chk] / 2;
otherY = app.gchr_y[chk] + app.gchr_atr_size_y[chk] / 2;
dist = sub_dis_get(app, centerX, centerY, otherX, otherY);
if (dist <= range)
{
result = chk;
}
}
return result;
}

void switch_on_chr_chk(GameLib app, int num)
{
int ply;
int hitBits = 0;
int target;
int checkedFlg = 0;
int flgIdx = 0x0006;
int subState = app.scr_hensu[269 + app.ply_sub_num];
// Player positions appear as whole units shifted by 16 bits in `ply_fmov`, so the check runs only
// while the player's fine position has no fraction.
int plyX = app.gchr_x[app.plyIdx] * 65536;
int plyY = app.gchr_y[app.plyIdx] * 65536;
if (app.ply_fmov_x[app.plyIdx] == plyX && app.ply_fmov_y[app.plyIdx] == plyY)
{
for (ply = 0; ply < 2;)
{
// Player index `ply` is tested if it is the current player, or if the sub state is 0 or 1 while
// bit 2 of `scr_hensu[1394]` is set.
if (ply == app.plyIdx || subState >= 0 && subState < 2 && (app.scr_hensu[1394] & 2) != 0)
{
int range = KEY_DIR_ANA_ALL;
// A player whose bit is already on uses a reach of 0x50 percent instead of `KEY_DIR_ANA_ALL`.
if ((app.scr_flg[flgIdx] & 1 << 1 + ply) != 0)
{
range = 0x0050;
}
if (chr_area_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], ply, range) != -1)
{
hitBits |= 1 << (1 + ply & KEY_DIR_19);
}
checkedFlg = 1;
}
++ply;
}
}
if (checkedFlg != 0)
{
target = -1;
// The event fires only on a change: from no player touching to some player touching, or back to
// none. The new bits are stored so the next call compares against them.
if (app.scr_flg[flgIdx] == 0)
{
if (hitBits != 0)
{
target = num;
}
}
else
{
if (hitBits == 0)
{
target = num;
}
}
app.scr_flg[flgIdx] = (sbyte) hitBits;
if (target != -1)
{
app.scr_hensu[KEY_DIR_1] = 1;
Scr_event_go_chk(app, (short) num);
}
}
}

void bomb_mag_reset(GameLib app, int num)
{
// Clears flag 65536 and sets `KEY_DIR_4`, which stops `bomb_chr_think` from firing again.
app.gchr_flg[num] &= -65537;
app.gchr_flg[num] |= KEY_DIR_4;
}

void bomb_chr_think(GameLib app, int num)
{
if ((app.gchr_flg[num] & KEY_DIR_4) == 0)
{
int target = -1;
int extraFlg = 0;
// Fires only while flag 65536 is clear and no player action character is set, and it always aims
// at the current player.
if ((app.gchr_flg[num] & 65536) == 0 && app.ply_act_num == -1)
{
target = app.plyIdx;
extraFlg = USER_KEY_BUTTON_MAX;
}
if (target != -1)
{
int tama, posX, posY, idx, tbl, spd;
int played = 0;
// Spawns one projectile per `mag_bom_tbl` row until a -1 x offset. Each row holds an x and y
// offset from the bomb's centre, a value passed to `time_tama_make`, an angle and a speed. Rows
// after the first wait 4 before starting.
for (tbl = 0, idx = 0; mag_bom_tbl[tbl][idx][0] != -1; idx++)
{
posX = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 + mag_bom_tbl[tbl][idx][0];
posY = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2 + mag_bom_tbl[tbl][idx][1];
tama = time_tama_make(app, (short) posX, (short) posY, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, app.gchr_str[num], mag_bom_tbl[tbl][idx][2], extraFlg | 329224);
if (tama != -1)
{
app.tama_efe[tama] = 11;
app.tama_img[tama] = KEY_DIR_21;
app.tama_img_pat[tama] = 395;
app.tama_ofs_chr[tama] = -1;
if (idx != 0)
{
app.tama_wait[tama] = 4;
}
app.tama_deg[tama] = mag_bom_tbl[tbl][idx][3];
spd = mag_bom_tbl[tbl][idx][4];
// A table speed of 0 becomes 1; any other speed is multiplied by `KEY_DIR_20`.
if (spd == 0)
{
spd = 1;
}
else
{
spd *= KEY_DIR_20;
}
app.tama_spd[tama] = spd;
tama_spd_set(app, tama, app.tama_deg[tama], app.tama_spd[tama]);
// The sound and effect play once, on the first projectile that is created.
if (played == 0)
{
snd_req_sub(app, KEY_DIR_7, 1);
efe_set(app, 7, 10, 0, 0, 0);
played = 1;
}
}
}
bomb_mag_reset(app, num);
}
}
}

void tbox_tmp_think(GameLib app, int num)
{
// Counts `gchr_think_cnt` down once per call while it is positive and `KEY_DIR_4` is clear,
// clearing flag 32 each time. Below 6, even counts set `KEY_DIR_20`, which removes the character
// from the hit checks in this file; for example, counts 4, 2 and 0 set it. Reaching 0 sets
// `KEY_DIR_4`, ending the countdown.
if ((app.gchr_flg[num] & KEY_DIR_4) == 0 && app.gchr_think_cnt[num] > 0)
{
app.gchr_think_cnt[num]--;
app.gchr_flg[num] &= -33;
if (app.gchr_think_cnt[num] < 0x0006 && (app.gchr_think_cnt[num] & 1) == 0)
{
app.gchr_flg[num] |= KEY_DIR_20;
}
if (app.gchr_think_cnt[num] == 0)
{
app.gchr_flg[num] |= KEY_DIR_4;
}
}
}

/// <summary>
/// Returns false only when the tile attribute lies in `atrWlk[KEY_DIR_9]`..`atrWlk[3]`, the same
/// band `map_fal_chk` uses.
/// </summary>
bool nul_floor_chk(GameLib app, int x, int y)
{
int atr;
int mapX = x / 60;
int mapY = y / 60;
atr = app.map_data[mapX][mapY] & 4095;
if (atr >= app.atrWlk[KEY_DIR_9] && atr <= app.atrWlk[3])
{
return false;
}
return true;
}

/// <summary>
/// Looks for a living move-type-5 character under a probe point and returns its index, or -1. The
/// probe is at `num`'s centre x plus `ofsx`. Its y is the top edge plus `ofsy` when `ofsy` is
/// negative, otherwise `KEY_DIR_3` above the bottom edge plus `ofsy`.
/// </summary>
int mov_flo_dis_chk(GameLib app, int num, int ofsx, int ofsy)
{
int idx;
int chkX = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 + ofsx;
int chkY, bottom;
if (ofsy < 0)
{
chkY = app.gchr_y[num] + ofsy;
bottom = -1;
}
else
{
chkY = app.gchr_y[num] + (app.gchr_atr_size_y[num] - KEY_DIR_3) + ofsy;
bottom = app.gchr_y[num] + app.gchr_atr_size_y[num];
}
idx = app.eveChrCnt - 1;
for(; idx >= 0;)
{
if (app.gchr_move_type[idx] == 5 && gchr_chk_life(app, idx))
{
int sizeW, sizeH;
if (app.plyIdx == num)
{
sizeW = app.gchr_atr_size_x[idx];
sizeH = app.gchr_atr_size_y[idx];
if (chkX >= app.gchr_x[idx] && chkX <= app.gchr_x[idx] + sizeW && chkY >= app.gchr_y[idx] && chkY <= app.gchr_y[idx] + sizeH)
{
// For the player, the character's bottom must also lie within `KEY_DIR_SC_DN` below the floor's
// lower edge, or within `KEY_DIR_3` while `now_mov_flg` is set.
if (app.now_mov_flg == 0)
{
if (bottom <= app.gchr_y[idx] + sizeH + KEY_DIR_SC_DN)
{
return idx;
}
}
else
{
if (bottom <= app.gchr_y[idx] + sizeH + KEY_DIR_3)
{
return idx;
}
}
}
}
else
{
if (app.lif_thw_flg == 0)
{
sizeW = app.gchr_atr_size_x[idx];
sizeH = app.gchr_atr_size_y[idx];
if (chkX >= app.gchr_x[idx] && chkX <= app.gchr_x[idx] + sizeW)
{
if (num == app.plyIdx || num == app.ply_sub_num)
{
if (ofsy == 0 && ofsx == 0)
{
// For a still player or sub player, the point is pushed `KEY_DIR_3` down when it is in the floor's
// upper half, and `KEY_DIR_3` up otherwise, with the lower limit extended by `KEY_DIR_18`.
if (chkY <= app.gchr_y[idx] + sizeH / 2)
{
if (chkY + KEY_DIR_3 >= app.gchr_y[idx] && chkY + KEY_DIR_3 <= app.gchr_y[idx] + sizeH)
{
return idx;
}
}
else
{
if (chkY - KEY_DIR_3 >= app.gchr_y[idx] && chkY - KEY_DIR_3 <= app.gchr_y[idx] + sizeH / 2 + KEY_DIR_18)
{
return idx;
}
}
}
else
{
if (chkY + KEY_DIR_3 >= app.gchr_y[idx] && chkY + KEY_DIR_3 <= app.gchr_y[idx] + sizeH)
{
return idx;
}
}
}
else
{
if (chkY + KEY_DIR_3 >= app.gchr_y[idx] && chkY + KEY_DIR_3 <= app.gchr_y[idx] + sizeH)
{
return idx;
}
}
}
}
else
{
if (app.gchr_char_type[num] == 0)
{
sizeW = app.gchr_atr_size_x[idx];
sizeH = app.gchr_atr_size_y[idx];
if (chkX > app.gchr_x[idx] && chkX < app.gchr_x[idx] + sizeW && chkY > app.gchr_y[idx] && chkY < app.gchr_y[idx] + sizeH)
{
return idx;
}
}
else
{
// While `lif_thw_flg` is set, a character that is not of type 0 returns -1 at the first living
// floor character.
return -1;
}
}
}
}
--idx;
}
return idx;
}

/// <summary>
/// Returns 1 when the tile under `num`'s centre and the tile three quarters down its box, in the
/// same column, both lie in the `atrWlk[KEY_DIR_9]`..`atrWlk[3]` band, and `cobweb_pos_chk` finds
/// nothing at the centre tile. It returns 0 during the `KEY_DIR_MENU` state or while `ply_ent_flg`
/// is set.
/// </summary>
int map_fal_chk(GameLib app, int num)
{
if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0)
{
return 0;
}
int mapX = (app.gchr_x[num] + app.gchr_atr_size_x[num] / 2) / 60;
int mapY = (app.gchr_y[num] + app.gchr_atr_size_y[num] / 2) / 60;
int atr = map_hit_get(app, num, mapX, mapY);
if (atr >= app.atrWlk[KEY_DIR_9] && atr <= app.atrWlk[3])
{
int footY = (app.gchr_y[num] + app.gchr_atr_size_y[num] * 3 / 4) / 60;
int footAtr = map_hit_get(app, num, mapX, footY);
if (footAtr < app.atrWlk[KEY_DIR_9] || footAtr > app.atrWlk[3])
{
return 0;
}
else
{
if (cobweb_pos_chk(app, mapX * 60, mapY * 60) != -1)
{
return 0;
}
else
{
return 1;
}
}
}
return 0;
}

/// <summary>
/// `mod` 0 probes the box centre after a move of `spd` along `gchr_move_muki` and keeps full speed
/// only on attributes in (`atrWlk[3]`, `atrWlk[5]`]; otherwise it halves the speed, so 7 becomes 3.
/// `mod` 1 probes the leading edge along `gchr_muki`.
/// </summary>
int mov_srp_chk(GameLib app, int num, int spd, int mod)
{
int atr, posX, posY, mapX, mapY;
int dir = mod == 0 ? app.gchr_move_muki[num] : app.gchr_muki[num];
posX = muki_pos_get2(app, 0, app.gchr_x[num], (sbyte) dir, spd);
posY = muki_pos_get2(app, 1, app.gchr_y[num], (sbyte) dir, spd);
if (mod == 0)
{
if (dir == 1 || dir == 5 || dir == 4)
{
posY--;
}
if (dir == 2 || dir == 5 || dir == 6)
{
posX--;
}
if (dir == 4)
{
posX++;
}
mapX = posX + app.gchr_atr_size_x[num] / 2;
mapY = posY + app.gchr_atr_size_y[num] / 2;
}
else
{
if ((dir & 1) == 0)
{
posY += app.gchr_atr_size_y[num] / 2;
}
else
{
posX += app.gchr_atr_size_x[num] / 2;
}
if (dir == 0)
{
posX += app.gchr_atr_size_x[num] - 1;
}
if (dir == 3)
{
posY += app.gchr_atr_size_y[num] - 1;
}
mapX = posX;
mapY = posY;
}
mapX /= 60;
mapY /= 60;
atr = app.map_data[mapX][mapY] & 8447;
if (mod == 0)
{
if (atr > app.atrWlk[3] && atr <= app.atrWlk[5])
{
return spd;
}
}
else
{
if (atr > app.atrWlk[3])
{
// On an attribute above `atrWlk[3]`, the speed becomes the distance to the cell boundary on the
// moving axis. For example, x = 130 gives 10 back to 120 in direction 2, and 60 − 10 = 50 forward
// in direction 0. An aligned position gives 0.
if ((dir & 1) == 0)
{
spd = app.gchr_x[num] / 60 * 60 - app.gchr_x[num];
}
else
{
spd = app.gchr_y[num] / 60 * 60 - app.gchr_y[num];
}
if (spd < 0)
{
spd *= -1;
}
if (dir == 0 || dir == 3)
{
if (spd > 0)
{
spd = 60 - spd;
}
}
}
return spd;
}
return spd / 2;
}

/// <summary>
/// Returns `pos` − 60 when `cod` selects the axis matching the parity of `gchr_move_muki` and `pos`
/// lies beyond the character's origin on that axis; otherwise it returns 0.
/// </summary>
int bos_correc_pos(GameLib app, int num, int cod, int pos)
{
int result = 0;
if (cod == 0 && (app.gchr_move_muki[num] & 1) == 1)
{
if (pos - app.gchr_x[num] > 0)
{
result = pos - 60;
}
}
else
{
if (cod == 1 && (app.gchr_move_muki[num] & 1) == 0)
{
if (pos - app.gchr_y[num] > 0)
{
result = pos - 60;
}
}
}
return result;
}

/// <summary>
/// Fills the four corner heights in the same corner order as `move_point_tbl` uses: 0 top-left, 1
/// right, 2 bottom, 3 bottom-right. A corner outside the map keeps its previous value, and nothing
/// changes while the `SYS_KEY_BUTTON_MOVE_END` flag is set.
/// </summary>
void chr_height_set(GameLib app, int num)
{
if ((app.gchr_flg2[num] & SYS_KEY_BUTTON_MOVE_END) != 0)
{
return;
}
int corner;
int posX;
int posY;
int sizeX = app.gchr_atr_size_x[num] - 1;
int sizeY = app.gchr_atr_size_y[num] - 1;
for(corner = 0; corner < 4;)
{
posX = app.gchr_object_x[num];
posY = app.gchr_object_y[num];
switch(corner)
{
case 1:
{
posX += sizeX;
break;
}

case 2:
{
posY += sizeY;
break;
}

case 3:
{
posX += sizeX;
posY += sizeY;
break;
}
}
int mapX = posX / 60;
int mapY = posY / 60;
if (mapX >= 0 && mapX < app.map_size_x && mapY >= 0 && mapY < app.map_size_y)
{
app.gchr_height[num][corner] = (sbyte) (app.map_dat_height[mapX][mapY] & KEY_DIR_3);
}
++corner;
}
}

/// <summary>
/// Sums `map_flo_max_tbl[map]` over entries 0 to `pla` − 1 when `mod` is 0, and returns 0 for any
/// other `mod`.
/// </summary>
int get_map_item_num2(GameLib app, int map, int pla, int mod)
{
int idx;
int total = 0;
for(idx = 0; idx < pla;)
{
if (mod == 0)
{
total += map_flo_max_tbl[map][idx];
}
++idx;
}
return total;
}

/// <summary>
/// Slot storage in `scr_hensu`: the count is at 1430, and at 1434, 1454, 1474, 1494 and 1514 plus
/// the slot index sit x, y, character index, image and direction. This clears `KEY_DIR_8` character
/// entries and the count.
/// </summary>
void sp_chr_init(GameLib app)
{
for(int idx = 0; idx < KEY_DIR_8;)
{
app.scr_hensu[1474 + idx] = 0;
++idx;
}
app.scr_hensu[1430] = 0;
}

/// <summary>
/// If `num` already has a slot, its saved position, image and direction are copied back into the
/// character. Otherwise a new slot records the current values, provided fewer than `KEY_DIR_8`
/// slots are in use.
/// </summary>
void sp_chr_req(GameLib app, int num)
{
int idx;
int count;
int slot = 0;
count = app.scr_hensu[1430];
idx = 0;
for(; idx < count;)
{
slot = idx;
if (app.scr_hensu[1474 + slot] == num)
{
app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[1434 + slot];
app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[1454 + slot];
app.gchr_image_num[num] = (sbyte) (app.scr_hensu[1494 + slot] & 255);
app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte) (app.scr_hensu[1514 + slot] & 255);
break;
}
++idx;
}
if (idx == count && idx < KEY_DIR_8)
{
slot = idx;
app.scr_hensu[1474 + slot] = (short) num;
app.scr_hensu[1434 + slot] = app.gchr_object_x[num];
app.scr_hensu[1454 + slot] = app.gchr_object_y[num];
app.scr_hensu[1494 + slot] = (short) (app.gchr_image_num[num] & 255);
app.scr_hensu[1514 + slot] = (short) (app.gchr_muki[num] & 255);
app.scr_hensu[1430]++;
}
}

/// <summary>
/// Returns the slot holding `num`, or -1. An entry of 0 never matches, so `num` 0 always gets -1.
/// </summary>
int sp_chr_idx_get(GameLib app, int num)
{
int idx;
int result = -1;
{
int count = app.scr_hensu[1430];
idx = 0;
for(; idx < count;)
{
int chr = app.scr_hensu[1474 + idx];
if (chr != 0 && chr == num)
{
result = idx;
break;
}
++idx;
}
}
return result;
}

void sp_chr_hensu_set(GameLib app, int num)
{
int slot = sp_chr_idx_get(app, num);
if (slot >= 0)
{
app.scr_hensu[1434 + slot] = app.gchr_x[num];
app.scr_hensu[1454 + slot] = app.gchr_y[num];
app.scr_hensu[1494 + slot] = (short) (app.gchr_image_num[num] & 255);
app.scr_hensu[1514 + slot] = (short) (app.gchr_muki[num] & 255);
}
}

/// <summary>
/// Returns 1 if any saved state differs from the live state. First it checks living move-type-5
/// characters from index 2, at most `flo_idx_max` of them, against the x, y and packed
/// speed/direction stored at `flo_start_idx` plus their `FloorThinkTable` column 1. Then it checks
/// each slot character. It mirrors `sp_chr_save`, so right after a save with the map and `pla` held
/// in `scr_hensu[299]` and `[300]`, it returns 0.
/// </summary>
int sp_chr_save_chk(GameLib app)
{
int idx, count, chr, map, pla, slot;
int floCnt = 0;
map = app.scr_hensu[299];
pla = app.scr_hensu[300];
count = map_flo_max_tbl[map][pla];
if (count > 0)
{
idx = 2;
for(; idx < app.eveChrCnt; idx++)
{
if (app.gchr_move_type[idx] == 5 && gchr_chk_life(app, idx))
{
if (floCnt == app.flo_idx_max)
{
continue;
}
slot = app.flo_start_idx + FloorThinkTable[app.gchr_think_val[idx]][1];
if (app.scr_hensu[1431 + slot] != app.gchr_x[idx] || app.scr_hensu[1432 + slot] != app.gchr_y[idx] || app.scr_hensu[1433 + slot] != (short) (app.gchr_spd[idx] << 8 | app.gchr_move_muki[idx]))
{
return 1;
}
floCnt++;
}
}
}
count = app.scr_hensu[1430];
idx = 0;
for(; idx < count;)
{
chr = app.scr_hensu[1474 + idx];
if (chr > 0)
{
if (app.scr_hensu[1434 + idx] != app.gchr_x[chr] || app.scr_hensu[1454 + idx] != app.gchr_y[chr] || app.scr_hensu[1494 + idx] != (short) (app.gchr_image_num[chr] & 255) || app.scr_hensu[1514 + idx] != (short) (app.gchr_muki[chr] & 255))
{
return 1;
}
}
++idx;
}
return 0;
}

void sp_chr_save(GameLib app, int map, int pla)
{
int idx, count, chr, slot;
int floCnt = 0;
count = map_flo_max_tbl[map][pla];
if (count > 0)
{
idx = 2;
for(; idx < app.eveChrCnt; idx++)
{
if (app.gchr_move_type[idx] == 5 && gchr_chk_life(app, idx))
{
if (floCnt == app.flo_idx_max)
{
continue;
}
slot = app.flo_start_idx + FloorThinkTable[app.gchr_think_val[idx]][1];
app.scr_hensu[1431 + slot] = app.gchr_x[idx];
app.scr_hensu[1432 + slot] = app.gchr_y[idx];
// Speed goes in the high byte and movement direction in the low byte, truncated to 16 bits.
app.scr_hensu[1433 + slot] = (short) (app.gchr_spd[idx] << 8 | app.gchr_move_muki[idx]);
floCnt++;
}
}
}
count = app.scr_hensu[1430];
idx = 0;
for(; idx < count;)
{
chr = app.scr_hensu[1474 + idx];
if (chr > 0)
{
app.scr_hensu[1434 + idx] = app.gchr_x[chr];
app.scr_hensu[1454 + idx] = app.gchr_y[chr];
app.scr_hensu[1494 + idx] = (short) (app.gchr_image_num[chr] & 255);
app.scr_hensu[1514 + idx] = (short) (app.gchr_muki[chr] & 255);
}
++idx;
}
}

}
