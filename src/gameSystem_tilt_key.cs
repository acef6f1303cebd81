/*
 * Holds the tilt-input state inside gameSystem: the key positions, the x/y/z degree values and a
 * combined power value for each screen axis. The file also declares a private delegate type that
 * takes a GameLib.
 */
using UnityEngine;
using System;

public partial class gameSystem {

    //傾き操作
    public class KATAMUKI_KEY
    {

        //傾き操作キー
        public KATAMUKI _katamuki_key_pos = new KATAMUKI();    //現在
        public KATAMUKI _katamuki_key_pos_old = new KATAMUKI();    //前回
        public KATAMUKI _katamuki_key_move_spd = new KATAMUKI();   //速度

        public long _katamuki_key;     //傾き操作
        public int _key_asobix;        //傾き操作遊びによる
        public int _key_asobiy;        //傾き操作遊びによる



        /// <summary>
        /// Degrees are stored as short x/y/z triples for the base, the base plus a setting, the
        /// current value, the movement amount and the current speed.
        /// </summary>
        public short base_degx;
        public short base_degy;
        public short base_degz;                    //基準

        public short nor_degx;
        public short nor_degy;
        public short nor_degz;                 //基準＋-設定

        public short now_degx;
        public short now_degy;
        public short now_degz;                    //現在
        
        public short mv_degx;
        public short mv_degy;
        public short mv_degz;                   //移動量

        public short spd_degx;
        public short spd_degy;
        public short spd_degz;           //現在移動速度値

        //傾き操作を統合
        public short _katamuki_power_right_left;     //傾き操作による速度抽出
        public short _katamuki_power_up_down;        //傾き操作による速度抽出
    }
    private delegate void Delegate(GameLib app);
}
