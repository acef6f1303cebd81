/*
 * Turns queued font glyphs, rectangles, triangles and lines into per-request vertex, UV, colour,
 * count and flag entries in the shared req_* arrays: font entries go at their request number,
 * shape entries at req_cnt, which then advances. draw3d_start and draw3d_end bracket a 3D section:
 * each calls req_flush(1) first, then draw3d_start points gcam at the cam_layer camera and sizes
 * its viewport, and draw3d_end calls g2d_req_init. g3d_req, the colour setters and the M_ helpers
 * place, tint, order and animate objects drawn by that camera. onTouchEvent maps each frame's
 * touches (at most three) into view coordinates and a pointer slot, tracks pinch state, and calls
 * onTouchEventSub. That call logs begin, move and end events into the sys_touch_on_buff ring;
 * old_mv_x/old_mv_y hold -1 for a slot that is not being tracked.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
    /// <summary>
    /// Builds a textured quad for each pending font request, then empties font_str_req_dict, so
    /// each request is drawn from one call only. Requests whose first character has no glyph info
    /// get no vertex data but are still removed.
    /// </summary>
    private void dynamic_font_pos_recalc()
    {
        CharacterInfo cinfo;
        Rect uv;
        FontStrReqPos tex_str;
        float cutsize;

        float left;
        float top;
        float right;
        float bottom;


        // Glyphs are added to the dynamic font texture only when font_render_flg is 0; otherwise
        // the lookup below relies on glyphs requested earlier.
        if (font_render_flg == 0)
        {
            foreach (FontStrReqPos tex_str_iter in font_str_req_dict.Values)
            {
                tex_font_res.RequestCharactersInTexture(tex_str_iter.str);
            }
        }

        foreach(int req_no in font_str_req_dict.Keys)
        {
            tex_str = font_str_req_dict[req_no];

            // Only the glyph of the string's first character is looked up; its UV rectangle is the
            // base for all four texture coordinates.
            if(tex_font_res.GetCharacterInfo(tex_str.str[0],out cinfo))
            {
                uv = cinfo.uv;


                // Half a pixel is added below the quad's bottom edge and to the matching UV edge,
                // after it is converted into texture units further down.
                cutsize = 0.5f;

                left = top = right = bottom = 0f;

                // A cx of 9999 means the request has no clip rectangle. Otherwise each edge
                // outside (cx, cy, cw, ch) is pulled in, and the amount cut is kept in pixels. For
                // example, x = 10 and cx = 16 gives left = 6 and x = 16.
                if(tex_str.cx != 9999)
                {
                    if(tex_str.x < tex_str.cx)
                    {
                        left = (tex_str.cx - tex_str.x);
                        tex_str.x = tex_str.cx;
                    }

                    if(tex_str.y < tex_str.cy)
                    {
                        top = (tex_str.cy - tex_str.y);
                        tex_str.y = tex_str.cy;
                    }

                    if(tex_str.r > tex_str.cx + tex_str.cw)
                    {
                        right = (tex_str.r - (tex_str.cx + tex_str.cw));
                        tex_str.r = tex_str.cx + tex_str.cw;
                    }

                    if(tex_str.b > tex_str.cy + tex_str.ch)
                    {
                        bottom = (tex_str.b - (tex_str.cy + tex_str.ch));
                        tex_str.b = tex_str.cy + tex_str.ch;
                    }
                }

                // Texture slot 199 is the font texture; its width and height below turn the pixel
                // cut amounts into UV fractions.
                req_tno[req_no] = 199;


                // Corner order is (x,y), (r,y), (r,b), (x,b), with the bottom edge lowered by
                // cutsize; the UV array below follows the same order.
                set_vert(req_vert[req_no],
                    tex_str.x, tex_str.y,
                    tex_str.r, tex_str.y,
                    tex_str.r, tex_str.b + cutsize,
                    tex_str.x, tex_str.b + cutsize);

                // A flipped glyph lies sideways in the atlas. Horizontal cuts (left, right)
                // therefore move V and are divided by the texture height, and vertical cuts (top,
                // bottom) move U and are divided by the width. For example, top = 4 on a 512-wide
                // texture shifts U by about 0.0078.
                if (cinfo.flipped)
                {
                    cutsize /= TextureTable[199].width;

                    if (left != 0f)
                        left /= TextureTable[199].height;

                    if (top != 0f)
                        top /= TextureTable[199].width;

                    if (right != 0f)
                        right /= TextureTable[199].height;

                    if (bottom != 0f)
                        bottom /= TextureTable[199].width;

                    req_uv[req_no][0] = new Vector2(uv.x + uv.width - top, uv.y - left);
                    req_uv[req_no][1] = new Vector2(uv.x + uv.width - top, uv.y + uv.height + right);
                    req_uv[req_no][2] = new Vector2(uv.x - cutsize + bottom, uv.y + uv.height + right);
                    req_uv[req_no][3] = new Vector2(uv.x - cutsize + bottom, uv.y - left);

                }
                else
                {

                    // Unflipped glyph: left and right cuts move U over the texture width, and top,
                    // bottom and cutsize move V over the texture height. With height 256, cutsize
                    // becomes 0.5/256.
                    cutsize /= TextureTable[199].height;

                    if (left != 0f)
                        left /= TextureTable[199].width;

                    if (top != 0f)
                        top /= TextureTable[199].height;

                    if (right != 0f)
                        right /= TextureTable[199].width;

                    if (bottom != 0f)
                        bottom /= TextureTable[199].height;

                    req_uv[req_no][0] = new Vector2(uv.x + left, uv.y + uv.height + top);
                    req_uv[req_no][1] = new Vector2(uv.x + uv.width - right, uv.y + uv.height + top);
                    req_uv[req_no][2] = new Vector2(uv.x + uv.width - right, uv.y + cutsize - bottom);
                    req_uv[req_no][3] = new Vector2(uv.x + left, uv.y + cutsize - bottom);
                }


                //頂点カラー

                for (int col_idx = 0; col_idx < 4; col_idx++)
                {
                    // All four vertices share the request's single colour.
                    req_col[req_no][col_idx] = tex_str.col;
                }

                //頂点数

                req_vcnt[req_no] = 4;

                //フラグ

                req_flg[req_no] = tex_str.flg | 1;
            }

        }

        // Clearing here makes each font request one-shot; the next call handles only requests
        // added after this one.
        font_str_req_dict.Clear();
    }

    private void g3d_init()
    {

    }

    /// <summary>
    /// The pixel rectangle is divided by the main camera's pixel size to get a normalised viewport;
    /// for example, x = 160 on a 640-pixel-wide view gives 0.25. Depth and culling mask are both
    /// taken from cam_layer, so this camera renders only objects moved onto that layer by g3d_req.
    /// </summary>
    private void g3d_camera_init(float x, float y, float w, float h,float near,float far)
    {
        gcam.camera.depth = cam_layer;
        gcam.camera.cullingMask = 1 << cam_layer;

        gcam.camera.rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight,
            w / camera.pixelWidth, h / camera.pixelHeight);

        // The camera starts orthographic at the origin with no rotation; the draw3d_camera helpers
        // can then move it.
        gcam.camera.orthographic = true;
        gcam.camera.orthographicSize = 3f;

        gcam.camera.near = near;
        gcam.camera.far = far;

        gcam.camera.transform.position = new Vector3(0f, 0f, 0f);
        gcam.camera.transform.rotation = Quaternion.identity;
    }


    /// <summary>
    /// gcam and gobj2d are chosen for the current cam_layer before use. y is flipped from a
    /// top-left origin to Unity's bottom-left origin: with screen_height 480, y 40 and h 200, it
    /// becomes 240. The rectangle is then scaled and shifted into the view area.
    /// </summary>
    private void g3d_req_init(float x, float y, float w, float h,float near,float far)
    {
        gcam = gcam_tbl[cam_layer];
        gobj2d = gobj2d_tbl[cam_layer];
        y = screen_height - (y + h);
        g3d_camera_init(view_x + (x * view_scale),
            view_y + (y * view_scale),
            w * view_scale,
            h * view_scale,
            near, far);
        gcam.SetActiveRecursively(true);
        gobj2d.SetActiveRecursively(true);
    }

    /// <summary>
    /// Writes four corners into vert, which must have at least four entries.
    /// </summary>
    private void set_vert(Vector3[] vert,
        float x0, float y0, float z0,
        float x1, float y1, float z1,
        float x2, float y2, float z2,
        float x3, float y3, float z3)
    {
        vert[0] = new Vector3(x0, y0, z0);
        vert[1] = new Vector3(x1, y1, z1);
        vert[2] = new Vector3(x2, y2, z2);
        vert[3] = new Vector3(x3, y3, z3);
    }

    /// <summary>
    /// Adds a four-vertex, per-corner-coloured entry at req_cnt and advances req_cnt. flg is stored
    /// as passed, unlike font entries, which force bit 0 on.
    /// </summary>
    private void fillRect(Vector3 ver0, Vector3 ver1, Vector3 ver2, Vector3 ver3, int flg,
        Color col0, Color col1, Color col2, Color col3)
    {

        set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z,
            ver3.x, ver3.y, ver3.z);

        req_col[req_cnt][0] = col0;
        req_col[req_cnt][1] = col1;
        req_col[req_cnt][2] = col2;
        req_col[req_cnt][3] = col3;

        req_vcnt[req_cnt] = 4;

        req_flg[req_cnt] = flg | 0x0;
        req_cnt++;
    }

    /// <summary>
    /// Adds a three-vertex entry: the fourth vertex is zeroed, req_vcnt is 3, and colour slot 3 is
    /// left untouched.
    /// </summary>
    private void fillTriangle(Vector3 ver0, Vector3 ver1, Vector3 ver2, int flg,
        Color col0, Color col1, Color col2)
    {

        set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, 0, 0, 0);

        req_col[req_cnt][0] = col0;
        req_col[req_cnt][1] = col1;
        req_col[req_cnt][2] = col2;

        req_vcnt[req_cnt] = 3;

        req_flg[req_cnt] = flg | 0x0;
        req_cnt++;
    }

    //2dに変換

    private void drawLine(Vector3 ver0, Vector3 ver1, Color col0, Color col1, float h)
    {
        // Projects both world endpoints to screen pixels with y growing downward, so the line can
        // be built as a flat rectangle in 2D and projected back.
        ver0 = gcam.camera.WorldToViewportPoint(ver0);
        ver1 = gcam.camera.WorldToViewportPoint(ver1);

        float ver0x = ver0.x * screen_width;
        float ver0y = (1 - ver0.y) * screen_height;
        float ver1x = ver1.x * screen_width;
        float ver1y = (1 - ver1.y) * screen_height;
        // Offsets of half a pixel and half the thickness centre the rectangle on the line; the
        // pivot passed to roll_vert below adds them back.
        ver0x -= 0.5f;
        ver1x -= 0.5f;
        ver0y -= h / 2;
        ver1y -= h / 2;
        // The length includes one extra pixel so both end pixels are covered. For example,
        // endpoints (100,100) and (100,50) give width 51.
        float width = (float)Math.Sqrt((ver1x - ver0x) * (ver1x - ver0x) + (ver1y - ver0y) * (ver1y - ver0y)) + 1;
        float right = ver0x + width;
        float bottom = ver0y + h;
        // The y difference is reversed because screen y grows downward; the example above gives
        // atan2(50, 0) = 90 degrees.
        float deg = (float)(Math.Atan2(ver0y - ver1y, ver1x - ver0x) / (Math.PI / 180.0));
        set_vert(req_vert[req_cnt], ver0x, ver0y, right, ver0y, right, bottom, ver0x, bottom);

        // Only an angled line is handed to roll_vert, with the angle in degrees and the pivot at
        // the first endpoint.
        if (deg != 0)
        {
            roll_vert(req_vert[req_cnt], deg,
                ver0x + 0.5f, ver0y + h / 2);
        }

        // Corners 0 and 3 lie at the first endpoint's depth and corners 1 and 2 at the second's,
        // so the quad follows the line in depth when turned back into world space.
        req_vert[req_cnt][0] = gcam.camera.ViewportToWorldPoint(
            new Vector3(req_vert[req_cnt][0].x / screen_width, 1 - req_vert[req_cnt][0].y / screen_height, ver0.z));
        req_vert[req_cnt][1] = gcam.camera.ViewportToWorldPoint(
            new Vector3(req_vert[req_cnt][1].x / screen_width, 1 - req_vert[req_cnt][1].y / screen_height, ver1.z));
        req_vert[req_cnt][2] = gcam.camera.ViewportToWorldPoint(
            new Vector3(req_vert[req_cnt][2].x / screen_width, 1 - req_vert[req_cnt][2].y / screen_height, ver1.z));
        req_vert[req_cnt][3] = gcam.camera.ViewportToWorldPoint(
            new Vector3(req_vert[req_cnt][3].x / screen_width, 1 - req_vert[req_cnt][3].y / screen_height, ver0.z));

        // col0 colours the ver0 end and col1 the ver1 end, giving a gradient along the line.
        req_col[req_cnt][0] = req_col[req_cnt][3] = col0;
        req_col[req_cnt][1] = req_col[req_cnt][2] = col1;

        req_vcnt[req_cnt] = 4;

        req_flg[req_cnt] = 0x0;
        req_cnt++;
    }

    /// <summary>
    /// Moves the object and every child Transform onto cam_layer so the 3D camera's culling mask
    /// includes them. Every material gets renderQueue g3d_req_cnt, which grows by one per call, so
    /// later requests get a higher queue value.
    /// </summary>
    private void g3d_req(GameObject gobj)
    {
        gobj.layer = cam_layer;

        Transform[] trans;

        trans = gobj.GetComponentsInChildren<Transform>();

        int i, j, max;

        max = trans.Length;

        for (i = 0; i < max; i++)
        {
            trans[i].gameObject.layer = cam_layer;
        }

        Renderer[] rens;
        rens = gobj.GetComponentsInChildren<Renderer>();

        max = rens.Length;
 
        for (i = 0; i < max; i++)
        {
            int max2 = rens[i].materials.Length;
            for (j = 0; j < max2; j++)
            {
                rens[i].materials[j].renderQueue = g3d_req_cnt;
            }
        }

        g3d_req_cnt++;
    }

    /// <summary>
    /// Moves the object and its children onto layer KEY_DIR_8 and sets their render queue to 200.
    /// g3d_req_cnt is left as it is.
    /// </summary>
    private void g3d_del_req(GameObject gobj)
    {
        gobj.layer = KEY_DIR_8;

        Transform[] trans;

        trans = gobj.GetComponentsInChildren<Transform>();

        int i, j, max;

        max = trans.Length;

        for (i = 0; i < max; i++)
        {
            trans[i].gameObject.layer = KEY_DIR_8;
        }

        Renderer[] rens;
        rens = gobj.GetComponentsInChildren<Renderer>();

        max = rens.Length;

        for (i = 0; i < max; i++)
        {
            int max2 = rens[i].materials.Length;
            for (j = 0; j < max2; j++)
            {
                rens[i].materials[j].renderQueue = 200;
            }
        }
    }

    /// <summary>
    /// Picks the object for a character. Indices below btl_ply_max + max_ofs come from
    /// scr_hensu[269 + chr_idx]; others map to 8 + chr_idx - btl_ply_max, so chr_idx 5 with
    /// btl_ply_max 4 uses object 9. For those, alpha is halved when the SYS_KEY_BUTTON_MOVE_END bit
    /// is set and the sign bit of btl_chr_flg2 is clear.
    /// </summary>
    private void g3d_col_set_chr(GameLib app,int chr_idx,float r,float g,float b,float a,int max_ofs)
    {
        int obj_idx;
        // alpha keeps the unhalved value; the visibility logic below and btl_chr_alpha_now use it.
        float alpha = a;

        if(chr_idx < app.btl_ply_max + max_ofs)
        {
            obj_idx = app.scr_hensu[269 + chr_idx];
        }
        else
        {
            obj_idx = 8 + chr_idx - app.btl_ply_max;

            if ((app.btl_chr_flg2[chr_idx] & SYS_KEY_BUTTON_MOVE_END) != 0 &&
                (app.btl_chr_flg2[chr_idx] & int.MinValue) == 0)
            {
                a /= 2.0f;
            }
        }

        g3d_col_set(obj_idx, new Color(r, g, b, a));


        // Only when max_ofs is 0: a fully transparent character is lifted to y = 7, and one going
        // from stored alpha 0 to a visible alpha is put back at y = 0.
        if (max_ofs == 0)
        {
            if (alpha == 0f)
            {
                Vector3 p = GSYS.cobj_data_obj[obj_idx].transform.position;


                p.y = 7f;

                GSYS.cobj_data_obj[obj_idx].transform.position = p;
            }
            else if (app.btl_chr_alpha_now[chr_idx] == 0f && alpha != 0f)
            {
                Vector3 p = GSYS.cobj_data_obj[obj_idx].transform.position;

                p.y = 0f;

                GSYS.cobj_data_obj[obj_idx].transform.position = p;
            }

            app.btl_chr_alpha_now[chr_idx] = alpha;
        }
    }

    private void g3d_col_set(int gobj_idx,Color col)
    {
        g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx], col);
    }

    /// <summary>
    /// Applies col to every material of every renderer under obj, children included.
    /// </summary>
    private void g3d_col_set_sub(GameObject obj,Color col)
    {
        int i, j;
        Renderer[] rens = obj.GetComponentsInChildren<Renderer>();

        for (i = 0, j = rens.Length; i < j; i++)
        {
            int max2 = rens[i].materials.Length;

            for(int k=0;k<max2;k++)
            {
                rens[i].materials[k].color = col;
            }
        }
    }

    /// <summary>
    /// Drives the object's default clip by setting its time directly. With loop, time wraps: length
    /// 2 and time 5.5 give 1.5. Without loop, the time is passed unchanged, even past the clip's
    /// end.
    /// </summary>
    private void g3d_animation(GameObject gobj, float time, bool loop)
    {
        if (loop)
        {
            time = time % gobj.animation[gobj.animation.clip.name].length;
        }

        gobj.animation[gobj.animation.clip.name].time = time;
    }

    private void M_animate2(int cobj_num)
    {
        // Frame position is start plus elapsed frames. When that reaches the end and the stop flag
        // is set it is held at the end: st 30, tim 50, ed 60 gives 60.
        int time = cobj_ani_tim[cobj_num] + cobj_ani_st[cobj_num];

        if ((cobj_ani_st[cobj_num] + cobj_ani_tim[cobj_num]) >= cobj_ani_ed[cobj_num])
        {
            if (cobj_ani_stop[cobj_num] != 0)
                time = cobj_ani_ed[cobj_num];
        }
        M_animate2_sub(cobj_num, time, cobj_ani_loop_flg[cobj_num]);
    }

    private void M_animate2_sub(int cobj_num, int time, bool loop)
    {

        // Frames are turned into seconds at 30 per second, so frame 60 is 2.0 seconds.
        float float_time = (float)time / 30.0f;

        g3d_animation(GSYS.cobj_data_obj[cobj_num], float_time, loop);
    }

    private void draw3d_start_sub(int x, int y, int w, int h, float c_near, float c_far)
    {
        req_flush(1);

        g3d_req_init(x, y, w, h, c_near, c_far);

    }

    /// <summary>
    /// Uses a near plane of 0.1 and a far plane of 1000.
    /// </summary>
    private void draw3d_start(int x, int y, int w, int h)
    {
        draw3d_start_sub(x, y, w, h, 0.1f, 1000.0f);
    }

    private void draw3d_end()
    {
        req_flush(1);

        g2d_req_init(1f);
    }

    private Vector3 draw3d_camera_pos_get()
    {
        return gcam.camera.transform.position;
    }

    private Quaternion draw3d_camera_rot_get()
    {
        return gcam.camera.transform.rotation;
    }

    private Vector3 shake_cam_chk(Vector3 cam_vec)
    {
        if (cam_shake_flg)
        {
            // While shaking, (time / 2) & 3 cycles 0,0,1,1,2,2,3,3, so x is shifted +0.1 for two
            // calls, unshifted for two, -0.1 for two, then unshifted for two. Each call advances
            // cam_shake_time.
            int rest = (cam_shake_time / 2) & 0x3;

            if (rest == 0)
                cam_vec.x += 0.1f;
            else if (rest == 2)
                cam_vec.x -= 0.1f;

            cam_shake_time++;
        }

        return cam_vec;
    }

    private void cam_aspect_chk()
    {
        float screen_par = (float)screen_height / (float)screen_width;

        // The rect is reset to full screen first so the pixel sizes read next describe the whole
        // display.
        gcam.camera.rect = new Rect(0f, 0f, 1f, 1f);

        float gpara = gcam.camera.pixelHeight / gcam.camera.pixelWidth;

        float refp;

        // Fits the screen_height/screen_width ratio inside the camera area, centred, by
        // pillarboxing or letterboxing. For example, screen_par 1.5 with gpara 1.2 gives refp 0.8
        // and a viewport from x 0.1 to 0.9.
        if (screen_par > gpara)
        {
            refp = gpara / screen_par;
            gcam.camera.rect = new Rect((1f - refp) * 0.5f, 0f, refp, 1f);
        }
        else
        {
            refp = screen_par / gpara;
            gcam.camera.rect = new Rect(0f, (1f - refp) * 0.5f, 1f, refp);
        }
    }

    /// <summary>
    /// The position goes through shake_cam_chk, so an active shake advances by one step per call
    /// here.
    /// </summary>
    private void draw3d_camera2(Vector3 cam, Quaternion rot, Vector3 up, float fov)
    {
        gcam.camera.transform.position = shake_cam_chk(cam);
        gcam.camera.transform.up = up;

        gcam.camera.transform.rotation = rot;

        gcam.camera.fieldOfView = fov;

        // Multiplying by (0,0,1,0) turns the camera 180 degrees about its forward axis to match
        // the rotated-screen input handling in onTouchEvent.
        if (screen_rotate != 0)
        {
            gcam.camera.transform.rotation *= new Quaternion(0, 0, 1, 0);

        }

        cam_aspect_chk();
    }

    private void draw3d_camera(Vector3 cam, Vector3 look, Vector3 up)
    {
        gcam.camera.transform.position = cam;

        gcam.camera.transform.up = up;

        // Points the camera from cam toward look.
        gcam.camera.transform.LookAt(look);
    }

    private void draw3d_camera(Matrix4x4 mat)
    {
        // Replaces the view matrix directly; Unity keeps using it instead of the transform until
        // it is reset.
        gcam.camera.worldToCameraMatrix = mat;
    }

    /// <summary>
    /// Sets an absolute world position, discarding the previous one.
    /// </summary>
    private void M_postTranslate2(int cobj_num, float x, float y, float z)
    {
        GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3(x, y, z);
    }

    /// <summary>
    /// Adds an Euler rotation to the current orientation in local space instead of replacing it.
    /// </summary>
    private void M_postRotate2(int cobj_num, float x, float y, float z)
    {
        Vector3 rot = new Vector3(x, y, z);

        GSYS.cobj_data_obj[cobj_num].transform.Rotate(rot);
    }

    /// <summary>
    /// Sets local scale absolutely.
    /// </summary>
    private void M_postScale(int cobj_num, float x, float y, float z)
    {
        Vector3 sc = new Vector3(x, y, z);

        GSYS.cobj_data_obj[cobj_num].transform.localScale = sc;
    }

    /// <summary>
    /// Empties all 200 entries of the texture-name cache so set_material_sub loads names again.
    /// </summary>
    private void keep_read_tex_name_reset()
    {
        for (int i = 0; i < 200; i++)
        {
            keep_read_tex_name[i] = string.Empty;
        }
    }

    /// <summary>
    /// Reuses whatever slot already holds tex_name, even if it differs from tex_idx. Only on a miss
    /// is the texture loaded into tex_idx and that slot recorded. The material always uses the slot
    /// found or filled.
    /// </summary>
    private void set_material_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode)
    {
        int i, retno = -1;

        for (i = 0; i < 200; i++)
        {
            if (String.Compare(keep_read_tex_name[i], tex_name) == 0)
            {
                retno = i;
                break;
            }
        }

        if (retno == -1)
        {
            makeTexture(tex_idx, tex_name, 1);
            keep_read_tex_name[tex_idx] = tex_name;
            retno = tex_idx;
        }

        GSYS.set_material(obj_idx, retno, dblend, flg, reset_mode);
    }

    public void onTouchEvent()
    {
        int i;
        int j;

        int cnt;

        int w;

        int a,b;

        int uwork;

        int w2;

        int ggg;


        w = 0;

        touch_pos_clr();

        flick_end_flg = 0;

        // The back key, cast from the KEY_DIR_15 constant, takes priority over Menu; iCade input
        // is checked only when neither was pressed this frame.
        if (Input.GetKeyDown((KeyCode)KEY_DIR_15))
        {
            onKeyEventBack(0);
        }
        else if (Input.GetKeyDown(KeyCode.Menu))
        {
            onKeyEventMenu();
        }
        else
        {
            icade_key_event_chk();
        }



        // Touch path: at most three contacts are handled, and cnt is capped to match.
        if (w == 0)
        {
            //トータルフレームを最優先で計算する

            cnt = Input.touchCount;

            if (cnt > 3)
                cnt = 3;

            a = b = 0;


            for (i = 0; i < Input.touchCount; i++)
            {
                if (i >= 3)
                    break;

                Touch touch = Input.GetTouch(i);

                ggg = i;

                a = (int)touch.position.x;
                b = (int)touch.position.y;

                // Unity reports touches from the bottom-left, so y is flipped to a top-left
                // origin. A rotated screen then mirrors both axes. The result goes into view
                // units: camera height 960 and touch y 900 give b 60, and view_y 0 with view_scale
                // 2 gives 30.
                b = (int)(camera.pixelHeight - b);

                if (screen_rotate != 0)
                {
                    a = (int)(camera.pixelWidth - a);
                    b = (int)(camera.pixelHeight - b);
                }

                key_newx[i] = (int)((a - view_x) / view_scale);
                key_newy[i] = (int)((b - view_y) / view_scale);

                uwork = 0;

                // Moving touches pass 80 to getPointerId, and other phases pass KEY_DIR_14 in both
                // arguments.
                w2 = 80;

                if (touch.phase != TouchPhase.Moved)
                {
                    uwork = KEY_DIR_14;
                    w2 = KEY_DIR_14;
                }


                // With sys_save[KEY_DIR_6] at 0, fingerId is used as the slot when it is below 3.
                // Otherwise getPointerId is tried with its arguments scaled by 1, then 2, and slot
                // 2 is the fallback. With the setting on, getPointerId alone decides, and -1 can
                // remain.
                if (gameLibWork.sys_save[KEY_DIR_6] == 0)
                {
                    key_newidx[i] = touch.fingerId;

                    if (key_newidx[i] >= 3)
                    {
                        //足りなかった場合に、もっかい拡張する

                        int v;
                        v = 1;
                        //用意されていない場合はIDがどんどん増えてしまって何もとれないことがあるので、
                        //-1を返す
                        key_newidx[i] = -1;

                        for (; key_newidx[i] == -1 && v < 3; v++)
                        {
                            key_newidx[i] = getPointerId(key_newx[i], key_newy[i],
                                uwork * v,
                                w2 * v);
                        }
                    }

                    if (key_newidx[i] == -1)
                    {
                        key_newidx[i] = 2;
                    }
                }
                else
                {
                    key_newidx[i] = getPointerId(key_newx[i], key_newy[i],
                        uwork,
                        w2);
                }
            }

            for (i = 0; i < cnt; i++)
            {
                ggg = i;

                Touch touch = Input.GetTouch(i);

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                    case TouchPhase.Stationary:

                        // key_flgp is indexed by touch position here: it is set for each current
                        // touch that has a slot.
                        for (j = 0; j < 3; j++)
                        {
                            key_flgp[j] = 0;
                        }

                        for (j = 0; j < cnt; j++)
                        {
                            a = key_newx[j];
                            b = key_newy[j];

                            int fidx;

                            fidx = key_newidx[j];
															
							if (fidx != -1)
							{
                                key_flgp[j] = 1;
							}
                        }


                        if (sys_key_old_cnt < 0)
                        {
                            sys_key_old_cnt = 0;
                        }


                        // A begin event (ev 0) goes only to flagged touches whose slot is not yet
                        // tracked, so a second finger landing is logged while fingers already down
                        // are not. sys_key_old_cnt counts these begins.
                        for (j = 0; j < 3; j++)
                        {
                            if (key_flgp[j] != 0 && old_mv_x[key_newidx[j]] == -1)
                            {
                                //触れており、まだ記録していない場合（２本指等の場合）

                                onTouchEventSub(key_newidx[j], key_newx[j], key_newy[j], 0);

                                sys_key_old_cnt++;
                            }

                        }


                        // Particles and touch positions are kept only for the first two touches;
                        // first-touch positions are recorded on Began.
                        if (i < 2)
                        {
                            if (gameLibWork.sys_save[KEY_DIR_SC_UP] != 0)
                                Glb.Wk.touch_particle.make_particle(key_newx[i], key_newy[i]);
                            if (key_newidx[i] != -1)
                                set_touch_pos(key_newidx[i],key_newx[i],key_newy[i]);

                            if (touch.phase == TouchPhase.Began && key_newidx[i] != -1)
                            {
                                set_first_touch_pos(key_newidx[i],key_newx[i],key_newy[i]);

                            }
                        }

                        break;

                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        int oldcnt = cnt;


                        // When at least as many begins are counted as touches present, flags start
                        // set for all three positions and are cleared for touches holding a slot,
                        // then set again for the ending touch. Each flagged position with a
                        // tracked slot is released at its last recorded point, and cnt drops for
                        // each.
                        if (sys_key_old_cnt >= oldcnt)
                        {

                            for (j = 0; j < 3; j++)
                            {
                                key_flgp[j] = 1;
                            }

                            for (j = 0; j < cnt; j++)
                            {
                                a = key_newx[j];
                                b = key_newy[j];

                                int fidx;

                                fidx = key_newidx[j];
								
								if (fidx != -1)
								{
                                    key_flgp[j] = 0;
								}
                            }

                            if (key_newidx[i] != -1)
                                key_flgp[i] = 1;


                            for (j = 0; j < 3; j++)
                            {
                                if (key_flgp[j] != 0 && key_newidx[j] != -1 && old_mv_x[key_newidx[j]] != -1)
                                {
                                    onTouchEventSub(key_newidx[j], old_mv_x[key_newidx[j]], old_mv_y[key_newidx[j]], 1);

                                    cnt--;
                                }

                            }
                        }
                        else
                        {
                            // Otherwise only the ending touch's own slot is released, if it is
                            // tracked.
                            int fidx;

                            fidx = key_newidx[i];

                            if (fidx != -1 && old_mv_x[fidx] != -1)
                            {

                                onTouchEventSub(fidx, old_mv_x[fidx], old_mv_y[fidx], 1);

                            }
                        }

                        if (key_newidx[i] != -1)
                            set_last_touch_pos(key_newidx[i],key_newx[i],key_newy[i]);



                        // The count of begins left is the reduced cnt; cnt itself is restored for
                        // the move pass below.
                        sys_key_old_cnt = cnt;

                        cnt = oldcnt;

                        break;

                    default:
                        break;


                }

                //すでに反応しているものははじく

                if (touch.phase == TouchPhase.Moved)
                {
                    // ggg holds the touch just handled, which is skipped in the move pass, unless
                    // it is moving.
                    ggg = -1;
                }

                for (j = 0; j < cnt; j++)
                {
                    if (key_newidx[j] != -1)
                    {
                        a = key_newx[j];
                        b = key_newy[j];

                        int fidx;

                        fidx = key_newidx[j];

                        // A move event goes only to tracked slots whose position changed;
                        // onTouchEventSub further drops moves of under 3 units.
                        if (j != ggg && old_mv_x[fidx] != -1)
                        {
                             if (old_mv_x[fidx] != a || old_mv_y[fidx] != b)
                             {
                                 onTouchEventSub(fidx, a, b, 2);

                                 if (j < 2)
                                 {
                                     if (gameLibWork.sys_save[KEY_DIR_SC_UP] != 0)
                                         Glb.Wk.touch_particle.make_particle(a, b);

                                     set_touch_pos(key_newidx[j], key_newx[j], key_newy[j]);
                                 }
                                 
                             }
                         }

                    }

                }
            }

            if (Input.touchCount >= 2)
            {
                Touch touch = Input.GetTouch(0);
                Touch touch1 = Input.GetTouch(1);

                // Pinch distance is measured in raw device pixels between the first two touches;
                // 9999 in pinch_old_dist means no baseline yet.
                pinch_dist = Vector2.Distance(touch.position, touch1.position);

                if (pinch_old_dist != 9999f)
                {
                    float ap;

                    ap = pinch_dist - pinch_old_dist;

                    // The baseline is updated only while pinching, or when it is first set. From
                    // rest, the 50-pixel threshold is therefore measured from the starting
                    // distance: 200 growing to 260 starts a pinch and clears touch positions.
                    if (pinch_flg == 0)
                    {
                        if (ap < 0)
                        {
                            ap *= -1;
                        }

                        if (ap > 50f)
                        {
                            pinch_flg = 1;

                            touch_pos_clr();
                        }
                    }
                    else
                    {
                        // While pinching, each frame's change sets 3 when spreading by more than
                        // 3, 2 when closing by more than 3, and 1 otherwise.
                        if (ap > 3)
                        {
                            pinch_flg = 3;
                        }
                        else if (ap < -3)
                        {
                            pinch_flg = 2;
                        }
                        else
                        {
                            pinch_flg = 1;
                        }
                    }
                }

                if (pinch_flg != 0 || pinch_old_dist == 9999f)
                {
                    pinch_old_dist = pinch_dist;
                }
            }
            else
            {
                // With fewer than two touches, pinch state and baseline are reset, and positions
                // are cleared if a pinch was active.
                if (pinch_flg != 0)
                    touch_pos_clr();

                pinch_flg = 0;

                pinch_old_dist = 9999f;
            }
        }
        else if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButton(0))
        {
            a = 0;
            b = 0;
            i = 0;

            ggg = 0;

            cnt = 1;

            uwork = 0;

            w2 = 80;

            // Mouse input is treated as a single pointer; when the button is not held this frame,
            // KEY_DIR_14 replaces 80 as for non-moving touches.
            if (!Input.GetMouseButton(0))
            {
                uwork = KEY_DIR_14;
                w2 = KEY_DIR_14;
            }

            a = (int)Input.mousePosition.x;
            b = (int)Input.mousePosition.y;

            b = (int)(camera.pixelHeight - b);

            if (screen_rotate != 0)
            {
                a = (int)(camera.pixelWidth - a);
                b = (int)(camera.pixelHeight - b);
            }

            key_newx[i] = (int)((a - view_x) / view_scale);
            key_newy[i] = (int)((b - view_y) / view_scale);

            if (gameLibWork.sys_save[KEY_DIR_6] == 0)
            {
                key_newidx[0] = 0;

                if (key_newidx[i] >= 3)
                {
                    //足りなかった場合に、もっかい拡張する


                    key_newidx[0] = getPointerId(key_newx[i], key_newy[i],
                        uwork,
                        w2);
                }
            }
            else
            {
                key_newidx[0] = getPointerId(key_newx[i], key_newy[i],
                    uwork,
                    w2);
            }


            if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
            {
                j = 0;

                for (; j < 3; j++)
                {
                    key_flgp[j] = 0;
                }

                for (i = 0; i < cnt; i++)
                {
                    a = key_newx[i];
                    b = key_newy[i];


                    int fidx;

                    fidx = key_newidx[i];
					
					if (fidx != -1)
					{
                        // In this path key_flgp is indexed by slot instead of by touch position.
                        key_flgp[fidx] = 1;
					}
                }


                if (sys_key_old_cnt < 0)
                {
                    sys_key_old_cnt = 0;
                }


                for (j = 0; j < 3; j++)
                {
                    if (key_flgp[j] != 0 && old_mv_x[j] == -1)
                    {
                        //触れており、まだ記録していない場合（２本指等の場合）

                        onTouchEventSub(j, key_newx[j], key_newy[j], 0);

                        sys_key_old_cnt++;
                    }

                }


                if (gameLibWork.sys_save[KEY_DIR_SC_UP] != 0)
                    Glb.Wk.touch_particle.make_particle(a, b);

                if (key_newidx[0] != -1)
                    set_touch_pos(key_newidx[0],key_newx[0],key_newy[0]);


                if (Input.GetMouseButtonDown(0) && key_newidx[0] != -1)
                {

                    set_first_touch_pos(key_newidx[0],key_newx[0],key_newy[0]);
                }

            }
            else if (Input.GetMouseButtonUp(0))
            {
                int oldcnt = cnt;

                if (sys_key_old_cnt >= oldcnt)
                {

                    for (j = 0; j < 3; j++)
                    {
                        key_flgp[j] = 1;
                    }

                    for (i = 0; i < cnt; i++)
                    {
                        a = key_newx[i];
                        b = key_newy[i];


                        int fidx;

                        fidx = key_newidx[i];
						
						if (fidx != -1)
						{
                            key_flgp[fidx] = 0;
						}
                    }

                    // ggg is 0 here, so the pointer's own slot is flagged for release.
                    if (key_newidx[ggg] != -1)
                        key_flgp[key_newidx[ggg]] = 1;


                    for (j = 0; j < 3; j++)
                    {
                        if (key_flgp[j] != 0 && old_mv_x[j] != -1)
                        {
                            onTouchEventSub(j, old_mv_x[j], old_mv_y[j], 1);

                            cnt--;
                        }

                    }
                }
                else
                {
                    int fidx;

                    fidx = key_newidx[ggg];

                    if (fidx != -1 && old_mv_x[fidx] != -1)
                    {
                        onTouchEventSub(fidx, old_mv_x[fidx], old_mv_y[fidx], 1);
                    }
                }



                if (key_newidx[0] != -1)
                    set_last_touch_pos(key_newidx[0],key_newx[0],key_newy[0]);



                sys_key_old_cnt = cnt;

                cnt = oldcnt;

            }


            if (Input.GetMouseButton(0))
            {
                // While the button is held, pointer 0 is included in the move check.
                ggg = -1;
            }

            for (j = 0; j < cnt; j++)
            {
                if (key_newidx[j] != -1)
                {
                    a = key_newx[j];
                    b = key_newy[j];

                    int fidx;

                    fidx = key_newidx[j];

                    if (j != ggg && old_mv_x[fidx] != -1)
                    {
                        if (old_mv_x[fidx] != a || old_mv_y[fidx] != b)
                        {
                            onTouchEventSub(fidx, a, b, 2);
                        }

                    }
                    if (j == 0)
                    {
 
                        if (gameLibWork.sys_save[KEY_DIR_SC_UP] != 0)
                            Glb.Wk.touch_particle.make_particle(a, b);

                        set_touch_pos(key_newidx[j],key_newx[j],key_newy[j]);
                    }

                }

            }
        }
    }

    //１＋Ｎパターン

    public void onTouchEventSub(int idx, int x, int y, int ev)
    {
        int i;

        // A move of less than 3 units on both axes is dropped without updating old_mv, so small
        // drifts add up until one axis passes the limit: (100,100) to (102,101) is ignored.
        if (ev == 2)
        {
            int xa, xb;

            xa = old_mv_x[idx] - x;

            xb = old_mv_y[idx] - y;

            if (xa < 0)
            {
                xa *= -1;
            }

            if (xb < 0)
            {
                xb *= -1;
            }


            if (xa < 3 && xb < 3)
            {
                return;
            }
        }

        // old_mv keeps the view-space point; old_mv_x2/old_mv_y2 below keep the canvas-space
        // point.
        old_mv_x[idx] = x;
        old_mv_y[idx] = y;

        // On a 180-degree canvas the offsets are computed once, -9999 marking them as unset, and
        // the point is mirrored inside touch_screen_width and touch_screen_height. Either way the
        // result is divided by canvas_scale.
        if (canvas_rotate == 180f)
        {
            if (calac_key_x == -9999)
            {
                calac_key_x = sys_width - (touch_offwidth + touch_screen_width);
                calac_key_y = sys_height - (touch_offheight + touch_screen_height);
            }

            x -= calac_key_x;
            y -= calac_key_y;

            x = touch_screen_width - x;
            y = touch_screen_height - y;
        }
        else
        {
            x -= touch_offwidth;
            y -= touch_offheight;
        }

        x = (int)(x / canvas_scale);
        y = (int)(y / canvas_scale);

        old_mv_x2[idx] = x;
        old_mv_y2[idx] = y;
        // The write index is the current count in the active buffer (sys_touch_swap), which then
        // wraps modulo SYS_TOUCH_MAX, so old entries are overwritten when the ring fills.
        i = sys_touch_on_cnt[sys_touch_swap];

        sys_touch_on_cnt[sys_touch_swap] = (sys_touch_on_cnt[sys_touch_swap] + 1) % SYS_TOUCH_MAX;


        // Buffer codes differ from ev: begin writes 0, end writes 2 and move writes 1.
        switch (ev)
        {
            case 0:

                shared_data.touch_sensor_flg = 1;

                sys_touch_on_buff[sys_touch_swap, i, 0] = 0;
                sys_touch_on_buff[sys_touch_swap, i, 1] = x;
                sys_touch_on_buff[sys_touch_swap, i, 2] = y;

                break;

            case 1:

                sys_touch_on_buff[sys_touch_swap, i, 0] = 2;
                sys_touch_on_buff[sys_touch_swap, i, 1] = x;
                sys_touch_on_buff[sys_touch_swap, i, 2] = y;

                // An end resets both tracking pairs to -1, so the next contact in this slot counts
                // as a new begin.
                old_mv_x[idx] = -1;
                old_mv_y[idx] = -1;

                old_mv_x2[idx] = -1;
                old_mv_y2[idx] = -1;

                break;


            case 2:

                sys_touch_on_buff[sys_touch_swap, i, 0] = 1;
                sys_touch_on_buff[sys_touch_swap, i, 1] = x;
                sys_touch_on_buff[sys_touch_swap, i, 2] = y;

                break;
        }
    }

    /// <summary>
    /// Stores the point clamped to 0..disp_width and 0..disp_height; x = -5 is stored as 0.
    /// </summary>
    public void set_touch_pos(int idx,int x,int y)
    {
        touch_pos_x[idx] = x;
        touch_pos_y[idx] = y;

        if (touch_pos_x[idx] < 0)
        {
            touch_pos_x[idx] = 0;
        }
        else if (touch_pos_x[idx] > disp_width)
        {
            touch_pos_x[idx] = disp_width;
        }

        if (touch_pos_y[idx] < 0)
        {
            touch_pos_y[idx] = 0;
        }
        else if (touch_pos_y[idx] > disp_height)
        {
            touch_pos_y[idx] = disp_height;
        }
    }

    /// <summary>
    /// Same clamping as set_touch_pos, applied to the last-touch arrays written when a touch ends.
    /// </summary>
    public void set_last_touch_pos(int idx, int x, int y)
    {
        last_touch_pos_x[idx] = x;
        last_touch_pos_y[idx] = y;

        if (last_touch_pos_x[idx] < 0)
        {
            last_touch_pos_x[idx] = 0;
        }
        else if (last_touch_pos_x[idx] > disp_width)
        {
            last_touch_pos_x[idx] = disp_width;
        }

        if (last_touch_pos_y[idx] < 0)
        {
            last_touch_pos_y[idx] = 0;
        }
        else if (last_touch_pos_y[idx] > disp_height)
        {
            last_touch_pos_y[idx] = disp_height;
        }
    }
}
