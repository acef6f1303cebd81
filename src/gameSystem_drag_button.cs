public partial class gameSystem
{
/// <summary>
/// Runs one frame of a scrolling button list. drag_ctrl supplies the touch state, and this method
/// turns a drag offset, a fling speed or a snap animation into a start index plus a pixel offset
/// smaller than one item, for drag_button_draw_ctrl to read. It returns h when drag_ctrl reports 6
/// and no fling or snap is running, and -1 otherwise.
/// </summary>
int drag_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on)
{
int n,i,b;
int f,g,h,i1,r,d1;
int px1,py1;
int wid,hg,lista,lretu,lgyo;

int ret_num=-1;

    // Unregistered ids return -1 without touching list_start or list_idx.
    if(drag_set_flg[drag_id]==0) 
    {
        return(-1);
    }
    wid=drag_btn_width[drag_id];
    hg=drag_btn_height[drag_id];
    lista=drag_btn_list_all_num[drag_id];
    lretu=drag_btn_retu[drag_id];
    lgyo=drag_btn_gyo[drag_id];

    // Cleared first so that every early return below leaves stat at 0, which drag_button_draw_ctrl
    // does not treat as state 1.
    drag_btn_stat[drag_id]=0;

    // Below, f and g are used as the x and y pixel offsets, and h as an item offset from
    // drag_btn_idx.
    n=drag_ctrl(drag_id,out f,out g,out h,out px1,out py1,flick_on);
    // Nothing is done when drag_ctrl reports 7 with no snap pending, or when all lista items fit
    // in lgyo*lretu cells (unless a state 6 touch must still be reported). The same holds when a
    // state 6 touch lands past the last item.
    if((n==7 && drag_btn_hoseix[drag_id]==0 && drag_btn_hoseiy[drag_id]==0) || (lista<=lgyo*lretu && n!=6) || (n==6 && drag_btn_idx[drag_id]+h>=lista)) 
    {
        return(-1);
    }

    // 7 is stored and branched on exactly like 0.
    if(n==7) n=0;
    drag_btn_stat[drag_id]=n;

    // i selects what gets published. At 0 the split is skipped and f and g go out as they stand
    // with b at 0. At 1 the offset is split into whole items and a remainder. At 2 it is split the
    // same way, and hitting a list end also moves the drag start point.
    i=0;
    b=0;
    // A running fling takes priority over the snap animation and over drag_ctrl's state. The x
    // speed is handled when it is nonzero, otherwise the y speed.
    if(drag_btn_spdx[drag_id]!=0 || drag_btn_spdy[drag_id]!=0)
    {
        // 減速中
        if(drag_btn_spdx[drag_id]!=0) {
            // Each frame the speed is added to the offset and its size drops by 5. A speed of 40
            // adds 40, 35, 30, 25, 20, 15 and 10, for 175 pixels in all, before it settles.
            drag_btn_addx[drag_id]+=drag_btn_spdx[drag_id];

            if(drag_btn_spdx[drag_id]>0) drag_btn_spdx[drag_id] -=5;
            else if(drag_btn_spdx[drag_id]<0) drag_btn_spdx[drag_id] +=5;
            f=drag_btn_addx[drag_id];

            // Once the speed is below 10 either way, the offset is settled. Whole item widths move
            // drag_btn_idx, and the remainder becomes hoseix, which the snap branch walks back to
            // 0.
            if(drag_btn_spdx[drag_id]<10 && drag_btn_spdx[drag_id]>-10) {
                drag_btn_addx[drag_id]=0;
                i1=f;
                f=0;
                // Example with wid 100 and i1 -270: idx rises by 2. The leftover 70 exceeds half a
                // width, so idx rises once more and i1 becomes 100+(-70)=30 with step -10. A
                // leftover of 50 or less keeps idx and stores -50 with step +10. C# % keeps the
                // dividend's sign, which these formulas rely on.
                if(i1<0 && drag_btn_idx[drag_id]<lista-lgyo) 
                {
                    drag_btn_idx[drag_id]+=(i1*-1)/wid;
                    // Reaching the end clamps the index and skips the snap, so i stays 0 and no
                    // offset is published.
                    if(drag_btn_idx[drag_id]>lista-lgyo) {
                        drag_btn_idx[drag_id]=lista-lgyo;
                    }
                    else {
                        if((i1*-1%wid)>wid/2) {
                            drag_btn_idx[drag_id]+=(1);
                            i1=wid+i1%wid;
                            drag_btn_hosei_addx[drag_id]=-10;
                        }
                        else 
                            drag_btn_hosei_addx[drag_id]=10;

                        drag_btn_hoseix[drag_id]=i1%wid;
                        f=drag_btn_hoseix[drag_id];
                        i=1;
                    }
                }
                else if(i1>0 && drag_btn_idx[drag_id]>0) 
                {
                    // For a positive offset the division truncates toward zero, so an extra -1 is
                    // added and the remainder is made negative. With i1 130 and wid 100 this gives
                    // idx -2 and i1 -70. The 70 leftover then rounds to a net idx -1 with i1 30.
                    drag_btn_idx[drag_id]+=((i1*-1)/wid-1);
                    i1=i1%wid-wid;
                    if(drag_btn_idx[drag_id]<0) {
                        drag_btn_idx[drag_id]=0;
                    }
                    else {
                        if((i1*-1%wid)>wid/2) {
                            drag_btn_idx[drag_id]+=(1);
                            i1=wid+i1%wid;
                            drag_btn_hosei_addx[drag_id]=-10;
                        }
                        else
                            drag_btn_hosei_addx[drag_id]=10;

                        drag_btn_hoseix[drag_id]=i1%wid;
                        f=drag_btn_hoseix[drag_id];
                        i=1;
                    }
                }
            } else i=1;
        }
        else {
            // The vertical fling works like the horizontal one but moves by whole rows of lretu
            // items. It settles once the speed is under 5, snaps in steps of 5, and sets i even
            // when clamped.
            drag_btn_addy[drag_id]+=drag_btn_spdy[drag_id];

            if(drag_btn_spdy[drag_id]>0) drag_btn_spdy[drag_id] -=5;
            else if(drag_btn_spdy[drag_id]<0) drag_btn_spdy[drag_id] +=5;
            g=drag_btn_addy[drag_id];

            if(drag_btn_spdy[drag_id]<5 && drag_btn_spdy[drag_id]>-5) {
                drag_btn_addy[drag_id]=0;
                r=g;
                g=0;
                if(r<0 && drag_btn_idx[drag_id]<lista-lgyo*lretu) 
                {
                    // Example with hg 50, lretu 3 and r -120: idx advances 120/50*3 = 6 items. The
                    // leftover 20 is not over 25, so hoseiy becomes -20 with step +5.
                    drag_btn_idx[drag_id]+=(r*-1)/hg*lretu;
                    if(drag_btn_idx[drag_id]>lista-lgyo*lretu) {
                        drag_btn_idx[drag_id]=lista-lgyo*lretu;
                    }
                    else {
                        if((r*-1%hg)>hg/2) {
                            drag_btn_idx[drag_id]+=lretu;
                            r=hg+r%hg;
                            drag_btn_hosei_addy[drag_id]=-5;
                        }
                        else 
                            drag_btn_hosei_addy[drag_id]=5;

                        drag_btn_hoseiy[drag_id]=r%hg;
                        g=drag_btn_hoseiy[drag_id];
                    }
                    i=1;
                }
                else if(r>0 && drag_btn_idx[drag_id]>0) 
                {
                    drag_btn_idx[drag_id]+=((r*-1)/hg*lretu-lretu);
                    r=r%hg-hg;
                    if(drag_btn_idx[drag_id]<0) {
                        drag_btn_idx[drag_id]=0;
                    }
                    else {
                        if((r*-1%hg)>hg/2) {
                            drag_btn_idx[drag_id]+=lretu;
                            r=hg+r%hg;
                            drag_btn_hosei_addy[drag_id]=-5;
                        }
                        else
                            drag_btn_hosei_addy[drag_id]=5;

                        drag_btn_hoseiy[drag_id]=r%hg;
                        g=drag_btn_hoseiy[drag_id];
                    }
                    i=1;
                }
            } else i=1;
        }
    }
    else if(drag_btn_hoseix[drag_id]!=0 || drag_btn_hoseiy[drag_id]!=0)
    {
        // Snap animation: the remainder moves by its step each frame and is zeroed once it is
        // within 10 pixels of alignment or a full item size away. For example, -50 with step +10
        // goes -40, -30, -20, -10, 0.
        if(drag_btn_hoseix[drag_id]!=0)
        {
            drag_btn_hoseix[drag_id]+=drag_btn_hosei_addx[drag_id];
            d1=drag_btn_hoseix[drag_id];
            if(d1<0) d1*=-1;
            if(d1<10 || d1>=wid) {
                drag_btn_hoseix[drag_id]=0;
                drag_btn_hosei_addx[drag_id]=0;
            }
            f=drag_btn_hoseix[drag_id];
            i=1;
        }
        if(drag_btn_hoseiy[drag_id]!=0) 
        {
            drag_btn_hoseiy[drag_id]+=drag_btn_hosei_addy[drag_id];
            d1=drag_btn_hoseiy[drag_id];
            if(d1<0) d1*=-1;
            if(d1<10 || d1>=hg) {
                drag_btn_hoseiy[drag_id]=0;
                drag_btn_hosei_addy[drag_id]=0;
            }
            g=drag_btn_hoseiy[drag_id];
            i=1;
        }
    }
    else if(n==0 || (n>=2 && n<=5))
    {
        // drag_ctrl's leftover offset is settled like a finished fling, using only f in mode 0 and
        // only g otherwise. Snap steps here are 10 on both axes.
        if(f!=0 || g!=0) {
            i1=f;
            r=g;
            f=0;
            g=0;
            if(drag_btn_mode[drag_id]==0) {
                if(i1<0 && drag_btn_idx[drag_id]<lista-lgyo) 
                {
                    drag_btn_idx[drag_id]+=(i1*-1)/wid;
                    if(drag_btn_idx[drag_id]>lista-lgyo) {
                        drag_btn_idx[drag_id]=lista-lgyo;
                    }
                    else {
                        if((i1*-1%wid)>wid/2) {
                            drag_btn_idx[drag_id]+=(1);
                            i1=wid+i1%wid;
                            drag_btn_hosei_addx[drag_id]=-10;
                        }
                        else
                            drag_btn_hosei_addx[drag_id]=10;

                        drag_btn_hoseix[drag_id]=i1%wid;
                        f=drag_btn_hoseix[drag_id];
                        i=1;
                    }
                }
                else if(i1>0 && drag_btn_idx[drag_id]>0) 
                {
                    drag_btn_idx[drag_id]+=((i1*-1)/wid-1);
                    i1=i1%wid-wid;
                    if(drag_btn_idx[drag_id]<0) {
                        drag_btn_idx[drag_id]=0;
                    }
                    else {
                        if((i1*-1%wid)>wid/2) {
                            drag_btn_idx[drag_id]+=(1);
                            i1=wid+i1%wid;
                            drag_btn_hosei_addx[drag_id]=-10;
                        }
                        else
                            drag_btn_hosei_addx[drag_id]=10;

                        drag_btn_hoseix[drag_id]=i1%wid;
                        f=drag_btn_hoseix[drag_id];
                        i=1;
                    }
                }
            }
            else {
                // Mode 1 clamps to lista-lgyo*lretu, the highest start that still leaves
                // lgyo*lretu items from it.
                if(r<0 && drag_btn_idx[drag_id]<lista-lgyo*lretu) 
                {
                    drag_btn_idx[drag_id]+=(r*-1)/hg*lretu;
                    if(drag_btn_idx[drag_id]>lista-lgyo*lretu) {
                        drag_btn_idx[drag_id]=lista-lgyo*lretu;
                    }
                    else {
                        if((r*-1%hg)>hg/2) {
                            drag_btn_idx[drag_id]+=lretu;
                            r=hg+r%hg;
                            drag_btn_hosei_addy[drag_id]=-10;
                        }
                        else
                            drag_btn_hosei_addy[drag_id]=10;

                        drag_btn_hoseiy[drag_id]=r%hg;
                        g=drag_btn_hoseiy[drag_id];
                        i=1;
                    }
                }
                else if(r>0 && drag_btn_idx[drag_id]>0) 
                {
                    drag_btn_idx[drag_id]+=((r*-1)/hg*lretu-lretu);
                    r=r%hg-hg;
                    if(drag_btn_idx[drag_id]<0) {
                        drag_btn_idx[drag_id]=0;
                    }
                    else {
                        if((r*-1%hg)>hg/2) {
                            drag_btn_idx[drag_id]+=lretu;
                            r=hg+r%hg;
                            drag_btn_hosei_addy[drag_id]=-10;
                        }
                        else
                            drag_btn_hosei_addy[drag_id]=10;

                        drag_btn_hoseiy[drag_id]=r%hg;
                        g=drag_btn_hoseiy[drag_id];
                        i=1;
                    }
                }
            }
        }
    }
    else if(n==1)
    {
        // State 1 only publishes the live offsets. No index is settled, so drag_btn_idx changes
        // only through the end clamps below.
        i=2;
    }
    else if(n==6) {
        // タッチして、ある位置でキャンセルされた場合、何番目をタッチしたかを返す
        ret_num=h;
    }

    // The offset is split into b whole items (b rows of lretu in mode 1) and a non-positive pixel
    // remainder no larger than one item. Drawing then starts at drag_btn_idx+b shifted by that
    // remainder.
    if(i!=0) {
        i1=f;
        r=g;
        if(drag_btn_mode[drag_id]==0) {
            if(f<0) {
                b=(f*-1)/wid;
                f=f%wid;
                // Example in mode 0 with f -250 and wid 100: b is 2 and f is -50. If idx+2 reaches
                // lista-lgyo, the list is pinned at that end with no offset, and during a live
                // drag the dropped offset is added to drag_start_x/y.
                if(drag_btn_idx[drag_id]+b>=lista-lgyo) {
                    f=0;
                    drag_btn_idx[drag_id]=lista-lgyo;
                    b=0;
                    if(i==2) {
                        drag_start_x[drag_id]=i1+drag_start_x[drag_id];
                        drag_start_y[drag_id]=r+drag_start_y[drag_id];
                    }
                }
            }
            else if(f>0) {
                // With f 130, b is -2 and f is -70: starting two items earlier and shifting 70
                // left puts item drag_btn_idx at +130.
                b=(f*-1)/wid-1;
                f=(f)%wid-wid;
                if(drag_btn_idx[drag_id]+b<0) {
                    f=0;
                    drag_btn_idx[drag_id]=0;
                    b=0;
                    if(i==2) {
                        drag_start_x[drag_id]=i1+drag_start_x[drag_id];
                        drag_start_y[drag_id]=r+drag_start_y[drag_id];
                    }
                }
            }
        }
        else {
            if(g<0) {
                b=(g*-1)/hg*lretu;
                g=g%hg;
                // d1 rounds lista up to whole rows; lista 10 with lretu 3 gives 12. With lgyo 2
                // the limit is then 6, whose window reaches past lista into a partly filled last
                // row.
                d1=(lista+(lretu-1))/lretu*lretu;
                if(drag_btn_idx[drag_id]+b>=d1-lgyo*lretu) {
                    g=0;
                    drag_btn_idx[drag_id]=d1-lgyo*lretu;
                    b=0;
                    if(i==2) {
                        drag_start_x[drag_id]=i1+drag_start_x[drag_id];
                        drag_start_y[drag_id]=r+drag_start_y[drag_id];
                    }
                }
            }
            else if(g>0) {
                b=(g*-1)/hg*lretu-lretu;
                g=(g)%hg-hg;
                if(drag_btn_idx[drag_id]+b<0) {
                    g=0;
                    drag_btn_idx[drag_id]=0;
                    b=0;
                    if(i==2) {
                        drag_start_x[drag_id]=i1+drag_start_x[drag_id];
                        drag_start_y[drag_id]=r+drag_start_y[drag_id];
                    }
                }
            }
        }
    }

    // With no pixel offset, list_idx is kept inside the window from list_start+b spanning
    // lgyo*lretu items. Below it, the index moves to the first row keeping its column; above it,
    // it moves back by whole rows. Example with list_start 6, b 0, lgyo 2 and lretu 3: 2 becomes 8
    // and 14 becomes 11.
    list_start=drag_btn_idx[drag_id];
    if(f==0 && g==0) {
        if(list_idx<list_start+b) {
            list_idx=list_start+b+list_idx%lretu;
        }
        else if(list_idx>=list_start+b+lgyo*lretu) {
            list_idx=list_idx-(((list_idx-(list_start+b+lgyo*lretu))/lretu+1)*lretu);
        }
    }
    // Read back by drag_button_draw_ctrl.
    drag_btn_add_idx[drag_id]=b;
    drag_btn_add_posx[drag_id]=f;
    drag_btn_add_posy[drag_id]=g;

    return(ret_num);
}

/// <summary>
/// Applies the last drag_button_ctrl result to a draw position. It acts when stat is 1, or when a
/// fling or snap is running and the stored offset for the mode's axis is nonzero. Then x or y is
/// shifted by that offset, list_start gets drag_btn_idx plus the whole-item shift, and 1 is
/// returned; otherwise the refs are untouched and 0 is returned.
/// </summary>
int drag_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
{
int up,a,b,f,g,h1,r1;
gameSystem.GameLib gm=gameLibWork;

    up=0;
    if(drag_set_flg[drag_id]==0) return(up);

    h1=drag_btn_list_all_num[drag_id];
    r1=drag_btn_retu[drag_id];
    b=drag_btn_gyo[drag_id];

    a=drag_btn_idx[drag_id];
    a+=drag_btn_add_idx[drag_id];

    if(drag_btn_mode[drag_id]==0) {
        if(drag_btn_add_posx[drag_id]!=0 || drag_btn_add_posy[drag_id]!=0 ||
            drag_btn_hoseix[drag_id]!=0 || drag_btn_hoseiy[drag_id]!=0 ||
            drag_btn_spdx[drag_id]!=0 || drag_btn_spdy[drag_id]!=0) 
        {
            b+=1;
        }
    }
    else {
        b=b*r1;
        if(drag_btn_add_posx[drag_id]!=0 || drag_btn_add_posy[drag_id]!=0 ||
            drag_btn_hoseix[drag_id]!=0 || drag_btn_hoseiy[drag_id]!=0 ||
            drag_btn_spdx[drag_id]!=0 || drag_btn_spdy[drag_id]!=0) 
        {
            b+=r1;
        }
    }

    f=0;
    g=0;
    // Only the axis matching the mode is applied; the other stored offset is ignored.
    if(drag_btn_stat[drag_id]==1 ||
        drag_btn_spdx[drag_id]!=0 || drag_btn_spdy[drag_id]!=0 ||
        drag_btn_hoseix[drag_id]!=0 || drag_btn_hoseiy[drag_id]!=0) 
    {
        if(drag_btn_mode[drag_id]==0)
            f=drag_btn_add_posx[drag_id];
        else 
            g=drag_btn_add_posy[drag_id];
    }
    if(f!=0 || g!=0 || drag_btn_stat[drag_id]==1) 
    {
        x=x+f;
        y=y+g;

        list_start=drag_btn_idx[drag_id]+drag_btn_add_idx[drag_id];

        return(1);
    }

    return(up);
}

/// <summary>
/// Detects a flick of touch point 0 that starts inside the rectangle st_x, st_y, st_wh, st_ht,
/// keeping state per key at key_idx-KEY_DIR_ANA_ALL. It returns a direction from 0 to 3 on the
/// release frame and -1 otherwise, and sets flick_end_flg when a release was judged.
/// </summary>
public int flick_chk(int key_idx,int x,int y,int wh,int ht,int st_x,int st_y,int st_wh,int st_ht)
{
int x2,y2;
int x3,y3;
int ret;
int idx;

    ret=-1;

    idx=key_idx-KEY_DIR_ANA_ALL;
    flick_end_flg=0;

    // Any DEF_KEY_MOVE bit in joy cancels the flick in progress.
    if((gameLibWork.joy & DEF_KEY_MOVE)!=0) {
        flick_start_x[idx]=-1;
        flick_start_y[idx]=-1;
        flick_time[idx]=0;
        return(-1);
    }

    if(touch_pos_x[0]!=-1)
    {
        x2=touch_pos_x[0];
        y2=touch_pos_y[0];
        // Inside the rectangle the start point is captured on the first frame only and the timer
        // is held at 1. Outside it the timer counts up to 10, and at 10 the release no longer
        // counts as a flick.
        if((x2-screen_ofx)>st_x && (x2-screen_ofx)<st_x+st_wh && y2>st_y && y2<st_y+st_ht)
        {
            if(flick_time[idx]==0) {
                flick_start_x[idx]=x2;
                flick_start_y[idx]=y2;
            }
            flick_time[idx]=1;
        }
        else {
            if(flick_time[idx]<10) flick_time[idx]++;
        }
    }
    else
    {
        // A release is judged only when a start was captured, the timer is still under 10 (at most
        // 8 frames outside after being inside), and a last touch position exists.
        if(flick_start_x[idx]>=0 && flick_time[idx]<10 && last_touch_pos_x[0]!=-1)
        {
            x3=flick_start_x[idx]-last_touch_pos_x[0];
            if(x3<0) x3*=-1;
            y3=flick_start_y[idx]-last_touch_pos_y[0];
            if(y3<0) y3*=-1;
            // The larger absolute movement picks the axis, with x winning a tie. Moving to smaller
            // x gives 2, larger x gives 0, smaller y gives 1 and larger y gives 3. Movement not
            // beyond KEY_DIR_8 on either axis leaves -1.
            if(x3>KEY_DIR_8 || y3>KEY_DIR_8)
            {
                if(x3>=y3)
                {
                    ret=2;
                    if(flick_start_x[idx]-last_touch_pos_x[0]<0) ret=0;
                }
                else
                {
                    ret=1;
                    if(flick_start_y[idx]-last_touch_pos_y[0]<0) ret=3;
                }
            }
            // Set on every judged release, even when no direction qualifies.
            flick_end_flg=1;
        }

        flick_start_x[idx]=-1;
        flick_start_y[idx]=-1;
        flick_time[idx]=0;
    }

    return(ret);
}

/// <summary>
/// Resets the key buffers, the touch state through touch_ctrl_init, and all KEY_ALL_WORK_IDX button
/// slots. Slot data is left at -1 and process counters at 0.
/// </summary>
void key_buf_clear()
{
int l,i;

    shared_data.analog_key_dir_flg=0;
    shared_data.analog_key_dir_flg_old=0;
    shared_data.analog_key_dir_idx_old=0;
    sys_key_old_cnt=0;
    sys_key_old_cnt_w=0;

    touch_ctrl_init();

    // Entries [0] and [1] get the same start values, and sys_key_buff_idx returns to 0.
    sys_on_key_buff[0]=0;
    sys_off_key_buff[0]=-1;

    sys_on_key_buff[1]=0;
    sys_off_key_buff[1]=-1;

    last_sys_key_buff[0]=0;
    last_sys_key_buff[1]=0;

    up_sys_key_buff[0]=0;
    up_sys_key_buff[1]=0;

    sys_key_buff_idx=0;

    for(l=0;l<KEY_ALL_WORK_IDX;l++) {
        for(i=0;i<8;i++) sys_button_key[l,i]=-1;

        sys_key_ana[l,0]=0;
        sys_key_ana[l,1]=0;

        for(i=0;i<3;i++) {
            for(int k=0;k<2;k++)
                sys_button_set_move[l,i,k]=-1;
        }

        sys_key_proc[l]=0;
        sys_key_draw_proc[l]=0;
        sys_button_set_idx[l]=-1;

        sys_button_key[l,KEY_DIR_0]=-1;
    }

    for(l=0;l<3;l++) {
        old_mv_x[l]=old_mv_y[l]=-1;
        old_mv_x2[l]=old_mv_y2[l]=-1;
    }
}


/// <summary>
/// Allocates the 10 by 10 cursor grid, indexed [column][row], that check_dim_key_get fills. It must
/// run before any grid access, and dim_key_work_free drops the rows again.
/// </summary>
void dim_key_work_init()
{
    for(int i=0;i<10;i++)
    {
        check_key_dim_tbl[i]=new int[10];
    }
}

void dim_key_work_free()
{
    for(int i=0;i<10;i++)
    {
        check_key_dim_tbl[i]=null;
    }
}

/// <summary>
/// Clears sys_key_flg and sys_key_wait, stopping both the press handling and the idle countdown in
/// dim_key_move_ctrl, along with any pending cursor moves.
/// </summary>
void dim_key_reset()
{
    sys_key_flg=sys_key_wait=0;
    sys_menu_csr_add_x=sys_menu_csr_add_y=0;
    sys_menu_csr_add_x_old=sys_menu_csr_add_y_old=0;
}

/// <summary>
/// Resets the grid scan state used by check_dim_key_get, the cursor, the selection state and the
/// icade button fields. 9999 only seeds the minimum fields before a scan.
/// </summary>
void check_dim_key_init()
{
    check_key_dim_sx=check_key_dim_sy=0;

    check_key_dim_min_x=9999;
    check_key_dim_min_y=9999;
    check_key_dim_min_idx=-1;
    
    sys_menu_csr_select=0;
    sys_menu_csr_add_x=sys_menu_csr_add_y=0;
    sys_menu_csr_add_x_old=sys_menu_csr_add_y_old=0;

    check_dim_key_csr_init();
    dim_key_flg=0;

    icade_btn_num=icade_btn_num_trg=-1;
    icade_cur_snd_ok=1;
    icade_cur_loop_typ=0;
}

void check_dim_key_csr_init()
{
    check_dim_key_csr_x=check_dim_key_csr_y=0;
    check_dim_key_csr_num=-1;
    check_dim_key_csr_num_chg_wait=0;
}

/// <summary>
/// Asks for the cursor to be placed on the slot whose KEY_DIR_0 entry equals num. check_dim_key_get
/// applies it at once for wait 0, on its third following call for wait 2, and for a negative wait
/// as soon as the grid has cells.
/// </summary>
void check_dem_key_csr_pos_set(int num,int wait)
{
    check_dim_key_csr_num=num;
    check_dim_key_csr_num_chg_wait=wait;
}

/// <summary>
/// Returns the KEY_DIR_0 entry of the slot under the cursor; the cursor cell is expected to hold a
/// slot index rather than -1.
/// </summary>
int check_dim_csr_idx()
{
int idx;

    idx=check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
    idx=(int)sys_button_key[idx,KEY_DIR_0];

    return(idx);
}

/// <summary>
/// Per-frame input step for cursor-driven buttons. It turns press, select and release states into
/// joy bits and sys_key_chk calls, and moves the cursor with key repeat. At the end it clears
/// dim_key_flg and tag_typ_flg, so callers must set those again before each call.
/// </summary>
void dim_key_move_ctrl()
{
int i;
int idx;
long joy;
gameSystem.GameLib gm=gameLibWork;

    idx=dim_key_flg;
    icade_opt_chg_btn=-1;
    icade_page_over=0;

    icade_joy_mem=0;
    // With tag bit 4096 set on a fresh press of icade button 4 or above, a cursor slot whose
    // KEY_DIR_1 entry equals KEY_DIR_0 is recorded with the button as an option change. The press
    // is then cancelled by zeroing sys_key_flg.
    if((tag_typ_flg&4096)!=0 && sys_key_flg==1 && icade_btn_num>=4) {
        i=check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
        if(i!=-1) {
            int cnt=(int)sys_button_key[i,KEY_DIR_1];
            if(cnt==KEY_DIR_0) {
                int num=(int)sys_button_key[i,KEY_DIR_0];

                icade_opt_chg_num=num;
                icade_opt_chg_btn=icade_btn_num;

                sys_key_flg=0;
            }
        }
    }

    // Select state 1 fires once and moves on to 2. With dim_key_flg set, the slot under the cursor
    // is remembered and sys_key_chk receives its stored x and y with mode 1. Otherwise the icade
    // button's joy bits are added as triggers, but only while icade_btn_on_cnt is positive.
    if(sys_menu_csr_select==1) {
        sys_key_flg=0;
        sys_menu_csr_select=2;
        if(idx!=0) {
            sys_menu_csr_select_idx=i=check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
            sys_key_chk((int)sys_button_key[i,0],(int)sys_button_key[i,1],1);
        }
        else {
            joy=icade_joy_data_get(icade_btn_num);
            if(icade_btn_on_cnt>0) {
                gameLibWork.joyTrg|=joy;
                gameLibWork.joyNowTrg|=joy;
            }
            icade_joy_mem|=joy;
        }
        sys_menu_csr_add_x=sys_menu_csr_add_y=0;
    }
    else if(sys_menu_csr_select<0) {
        sys_key_flg=0;
        sys_menu_csr_select=0;
        if(idx!=0) {
            sys_key_chk((int)sys_button_key[sys_menu_csr_select_idx,0],(int)sys_button_key[sys_menu_csr_select_idx,1],2);
        }
        sys_menu_csr_add_x=sys_menu_csr_add_y=0;
    }

    // State 1 marks a new press. The repeat timer restarts, and the button's joy bits, minus those
    // masked by tag bits 8192, 16384, 32768 and 65536, are set as triggers before the escape and
    // menu callbacks run.
    if(sys_key_flg==1) {
        sys_move_key_timer=0;
        sys_key_flg=2;

        joy=icade_joy_data_get(icade_btn_num);

        if((tag_typ_flg&8192)!=0)
            joy&=~64L;
        if((tag_typ_flg&16384)!=0)
            joy&=~128L;
        if((tag_typ_flg&32768)!=0)
            joy&=~8L;
        if((tag_typ_flg&65536)!=0)
            joy&=~1L;
            
        gameLibWork.joyTrg|=joy;
        gameLibWork.joyAddTrg|=joy;
        gameLibWork.joyNowTrg|=joy;

        icade_joy_mem|=joy;

        btntrg_tag_typ_set();

        if(code_escape_on) onKeyEventBack(1);
        if(code_menu_on) onKeyEventMenu();
    }

    // Held input for KEY_DIR_0 and the tag direction buttons is ORed into joy and joyAdd every
    // frame, with the same tag masks.
    joy=icade_joy_data_get(KEY_DIR_0);
    joy|=dim_key_tag_dir_btn_get(1920);

            if((tag_typ_flg&8192)!=0)
                joy&=~64L;
            if((tag_typ_flg&16384)!=0)
                joy&=~128L;
            if((tag_typ_flg&32768)!=0)
                joy&=~8L;
            if((tag_typ_flg&65536)!=0)
                joy&=~1L;

    gameLibWork.joy|=joy;
    gameLibWork.joyAdd|=joy;
    icade_joy_mem|=joy;

    // The cursor moves on the press frame, when the timer is 0, and again each time the timer
    // reaches KEY_DIR_0, after which it restarts at 4. A repeat replays the saved move, because
    // the move itself is cleared after each use.
    if(sys_key_flg!=0) {
        if(sys_move_key_timer==0 || sys_move_key_timer>=KEY_DIR_0)
        {
            if(sys_move_key_timer>=KEY_DIR_0) {
                sys_move_key_timer=4;
                sys_menu_csr_add_x=sys_menu_csr_add_x_old;
                sys_menu_csr_add_y=sys_menu_csr_add_y_old;
                btntrg_tag_typ_set();
            }
            else {
                sys_menu_csr_add_x_old=sys_menu_csr_add_x;
                sys_menu_csr_add_y_old=sys_menu_csr_add_y;
            }

            dim_key_csr_move(sys_menu_csr_add_x,sys_menu_csr_add_y);
            sys_menu_csr_add_x=sys_menu_csr_add_y=0;
        }
    }

    // State 3 returns to idle here, and sys_key_wait counts down only while idle.
    if(sys_key_flg==3) sys_key_flg=0;
    if(sys_key_flg==0 && sys_key_wait>0) sys_key_wait--;
    sys_move_key_timer++;

    dim_key_flg=0;
    tag_typ_flg=0;
    icade_cur_snd_ok=1;
    icade_cur_loop_typ=0;

    // Any joy bits this frame set icade_btn_on_cnt to 99999. Otherwise a positive count falls by
    // one per frame, but this method never counts down 99999.
    icase_joy_act_clr();
    if(icade_joy_mem!=0) icade_btn_on_cnt=99999;
    else if(icade_btn_on_cnt>0 && icade_btn_on_cnt!=99999) icade_btn_on_cnt--;
}

/// <summary>
/// Maps the pending cursor move to a direction code, checking x first: negative x gives 3, positive
/// x 1, negative y 0, positive y 2, and no move -1. Tag bit 2048 stores any direction in
/// icade_btn_num_trg, and the other tag bits inject dim_key_tag_dir_btn_get's joy bits as triggers
/// for their direction.
/// </summary>
void btntrg_tag_typ_set()
{
long joy;
int set;
gameSystem.GameLib gm=gameLibWork;

    set=-1;
    if(sys_menu_csr_add_x<0) {
        set=3;
    }
    else if(sys_menu_csr_add_x>0) {
        set=1;
    }
    else if(sys_menu_csr_add_y<0) {
        set=0;
    }
    else if(sys_menu_csr_add_y>0) {
        set=2;
    }

    if((tag_typ_flg&2048)!=0) 
    {
         if(set==3 || set==1 || set==0 || set==2)
            icade_btn_num_trg=set;
    }

    // The two pairs are checked separately, but set holds only one direction, so at most one
    // injection happens per call.
    if((tag_typ_flg&128)!=0 && set==0) {
        joy=dim_key_tag_dir_btn_get(128);
        gameLibWork.joyTrg|=joy;
        gameLibWork.joyAddTrg|=joy;
        gameLibWork.joyNowTrg|=joy;
        icade_joy_mem|=joy;
    }
    else if((tag_typ_flg&SYS_KEY_BUTTON_OFF)!=0 && set==2) {
        joy=dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
        gameLibWork.joyTrg|=joy;
        gameLibWork.joyAddTrg|=joy;
        gameLibWork.joyNowTrg|=joy;
        icade_joy_mem|=joy;
    }

    if((tag_typ_flg&SYS_KEY_BUTTON_MOVE_END)!=0 && set==3) {
        joy=dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
        gameLibWork.joyTrg|=joy;
        gameLibWork.joyAddTrg|=joy;
        gameLibWork.joyNowTrg|=joy;
        icade_joy_mem|=joy;
    }
    else if((tag_typ_flg&SYS_KEY_BUTTON_ON)!=0 && set==1) {
        joy=dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
        gameLibWork.joyTrg|=joy;
        gameLibWork.joyAddTrg|=joy;
        gameLibWork.joyNowTrg|=joy;
        icade_joy_mem|=joy;
    }
}

/// <summary>
/// Moves the cursor by addx columns and addy rows on the grid that check_dim_key_get builds. When
/// it lands on a new cell while dim_key_flg is set, icade_csr_move_num_set is notified. Nothing
/// happens when there are no rows or no move.
/// </summary>
void dim_key_csr_move(int addx,int addy)
{
    if(check_key_dim_y>0)
    {
        if(addx!=0 || addy!=0)
        {
    gameSystem.GameLib gm=gameLibWork;

        int chg_x,chg_y;
        int old_csr_x,old_csr_y;

            old_csr_x=check_dim_key_csr_x;
            old_csr_y=check_dim_key_csr_y;

            check_dim_key_csr_x+=addx;
            check_dim_key_csr_y+=addy;

            // Rows wrap both ways: below 0 the row count is added, and past the end the row goes
            // to 0. Columns wrap past 9 to 0, noted in chg_x, and below 0 by adding 10.
            while(check_dim_key_csr_y<0)
                check_dim_key_csr_y+=check_key_dim_y;

            while(check_dim_key_csr_y>=check_key_dim_y)
                check_dim_key_csr_y=0;
            while(check_dim_key_csr_x<0)
                check_dim_key_csr_x+=10;

            chg_x=chg_y=0;
            if(check_dim_key_csr_x>=10) {
                check_dim_key_csr_x=0;
                chg_x=1;
            }
            // Empty cells are skipped. Moving right wraps to column 0, while moving left or loop
            // type 0 steps left until a filled cell or a negative index. For example, addx 1 from
            // column 3 in a row of 4 reaches empty column 4 and wraps to 0 with chg_x 1, while
            // addy 1 onto a row of 2 steps 3, 2, 1 with chg_x -1.
            while(check_dim_key_csr_x>=0 && check_dim_key_csr_y>=0 &&
                check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y]==-1)
            {
                if(addx>0) 
                {
                    check_dim_key_csr_x=0;
                    chg_x=1;
                }
                else if(addx<0 || icade_cur_loop_typ==0) {
                    check_dim_key_csr_x-=1;
                    chg_x=-1;
                }
                    
                if(icade_cur_loop_typ==1) {
                    if(addy>0) 
                    {
                        check_dim_key_csr_y=0;
                        chg_y=1;
                    }
                    else if(addy<0) {
                        check_dim_key_csr_y-=1;
                        chg_y=-1;
                    }
                
                }
            }
            // Negative indices left by the skip loop are pulled back to 0.
            if(check_dim_key_csr_x<0) check_dim_key_csr_x=0;
            if(check_dim_key_csr_y<0) check_dim_key_csr_y=0;
            int icade_cur_snd_ok_work=icade_cur_snd_ok;
            // A wrap in a direction enabled by tag bit 8192, 16384, 32768 or 65536 injects the
            // matching joy bit and records the page-over position. It also passes 0 instead of
            // icade_cur_snd_ok to the notification.
            if(chg_x!=0 || chg_y!=0) 
            {
                long joy=0;
                if(chg_x>0 && (tag_typ_flg&8192)!=0)
                    joy|=64L;
                else if(chg_x<0 && (tag_typ_flg&16384)!=0)
                    joy|=128L;
                if(chg_y>0 && (tag_typ_flg&32768)!=0)
                    joy|=8L;
                else if(chg_y<0 && (tag_typ_flg&65536)!=0)
                    joy|=1L;

                if(joy!=0) {
                    gameLibWork.joyTrg|=joy;
                    gameLibWork.joyAddTrg|=joy;
                    gameLibWork.joyNowTrg|=joy;
                    icade_joy_mem|=joy;
                    icade_page_over=1;
                    icade_page_over_x=check_dim_key_csr_x;
                    icade_page_over_y=check_dim_key_csr_y;
                    icade_cur_snd_ok_work=0;
                }
            }
            
            if(old_csr_x!=check_dim_key_csr_x || old_csr_y!=check_dim_key_csr_y) 
            {
                if(dim_key_flg!=0)
                {
                    icade_csr_move_num_set(check_dim_key_csr_x,check_dim_key_csr_y,icade_cur_snd_ok_work);
                }
            }
        }
    }
}


/// <summary>
/// Builds the cursor grid by walking slots in the order chk_dim_near_idx returns them, starting
/// from -1, until it returns -1. Each slot fills the next column, and a slot whose y/4 exceeds the
/// previous slot's starts a new row. For example, slots at y 100, 101 and 140 give 25, 25 and 35,
/// so the first two share row 0 and the third opens row 1.
/// </summary>
void check_dim_key_get()
{
int sx,sy;
int y,res;
int i,j,k,x;

    check_key_dim_min_idx=-1;
    check_key_dim_x=check_key_dim_y=0;
    check_key_dim_x_max=check_key_dim_y_max=0;
    res=0;
    while(res==0) {
        k=chk_dim_near_idx(check_key_dim_min_idx);
        if(check_key_dim_min_idx==-1 && k!=-1) {
            check_key_dim_sx=0;
            check_key_dim_sy=0;
            check_key_dim_min_idx=k;
        }
        else if(k!=-1) 
        {
            sx=(int)sys_button_key[k,0]/4;    //4pix
            sy=(int)sys_button_key[k,1]/4;    // 4pix

            // Unused cells to the right of a finished row are set to -1, which dim_key_csr_move
            // relies on to skip them.
            if(sy>check_key_dim_min_y) {
                for(i=check_key_dim_x;i<10;i++) 
                    check_key_dim_tbl[i][check_key_dim_y]=-1;
                check_key_dim_y++;
                check_key_dim_y_max=check_key_dim_y;
                if(check_key_dim_x_max<check_key_dim_x) check_key_dim_x_max=check_key_dim_x;
                check_key_dim_x=0;
            }

            check_key_dim_min_idx=k;
        }
        else res=1;

        // check_key_dim_x ends as the count of cells in the current row, and check_key_dim_x_max
        // as the widest row.
        if(res==0 && check_key_dim_min_idx!=-1) 
        {
            check_key_dim_tbl[check_key_dim_x][check_key_dim_y]=check_key_dim_min_idx;
            check_key_dim_min_x=(int)sys_button_key[check_key_dim_min_idx,0]/4;    // 4pix
            check_key_dim_min_y=(int)sys_button_key[check_key_dim_min_idx,1]/4;    // 4pix

            check_key_dim_x+=1;
        }
    }

    // The last row is closed the same way, so check_key_dim_y and check_key_dim_y_max both end
    // equal to the number of rows.
    if(check_key_dim_x>0) 
    {
        for(i=check_key_dim_x;i<10;i++) check_key_dim_tbl[i][check_key_dim_y]=-1;
        check_key_dim_y+=1;
        check_key_dim_y_max=check_key_dim_y;
        if(check_key_dim_x_max<check_key_dim_x) check_key_dim_x_max=check_key_dim_x;
    }

    // A pending cursor request is resolved here. The grid is scanned row by row for the slot whose
    // KEY_DIR_0 entry equals check_dim_key_csr_num, and the cursor moves to its cell. If none
    // matches or the grid is empty, the cursor goes to 0,0, and the request is then cleared.
    if(check_dim_key_csr_num!=-1) 
    {
        if(check_dim_key_csr_num_chg_wait<0) {
            if(check_key_dim_x_max>0 && check_key_dim_y_max>0)
                check_dim_key_csr_num_chg_wait=0;
        }

        if(check_dim_key_csr_num_chg_wait==0) {
            if(check_key_dim_x_max>0 && check_key_dim_y_max>0) 
            {
            int ax,ay;
            int ret;

                ret=0;
                ax=ay=0;
                y=0;
                for(y=0;y<check_key_dim_y_max;y++) 
                {
                    x=0;
                    for(x=0;x<check_key_dim_x_max;x++) 
                    {
                        check_key_dim_min_idx=check_key_dim_tbl[x][y];
                        if(check_key_dim_min_idx!=-1) 
                        {
                            j=(int)sys_button_key[check_key_dim_min_idx,KEY_DIR_0];
                            if(j==check_dim_key_csr_num) {
                                ax=x;
                                ay=y;
                                ret=1;
                                break;
                            }
                        }
                    }
                    if(ret!=0) break;
                }
                check_dim_key_csr_x=ax;
                check_dim_key_csr_y=ay;
            }
            else 
                check_dim_key_csr_x=check_dim_key_csr_y=0;
            check_dim_key_csr_num=-1;
        }
        else if(check_dim_key_csr_num_chg_wait>0) 
            check_dim_key_csr_num_chg_wait--;
    }
}
}
