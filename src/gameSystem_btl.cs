/*
 * Moves battle models at the end of a battle and records their base positions. btl_end_fbx_mov
 * places each visible player model, and each enemy model while btl_short_cut_num is below
 * KEY_DIR_4, at its battle position lowered by 60 on y. btl_end_fbx_mov_reset puts the same models
 * back at the unlowered position. Both methods write the lowered position into btl_chr_def_trans.
 */
using UnityEngine;

public partial class gameSystem
{
	private void	btl_end_fbx_mov( GameLib app )
	{
		int	i;
		for( i = 0; i < app.btl_ply_max; i++ ){
			if( app.btl_chr_alpha[ i ] != 0 ){
				// Players with zero alpha are skipped, so their model and their btl_chr_def_trans
				// entry keep earlier values. The model slot is the value held in scr_hensu[269 +
				// i], not i itself.
				M_postTranslate2( 0 + app.scr_hensu[ 269 + i ],
									app.btl_chr_pos_dat[ i, 0 ],
									app.btl_chr_pos_dat[ i, 1 ] - 60.0f,
									app.btl_chr_pos_dat[ i, 2 ] );

				app.btl_chr_def_trans[ i ] = new Vector3( app.btl_chr_pos_dat[ i, 0 ], app.btl_chr_pos_dat[ i, 1 ] - 60.0f, app.btl_chr_pos_dat[ i, 2 ] );
			}
		}

		if( app.btl_short_cut_num < KEY_DIR_4 ){
			for( i = app.btl_ply_max; i < app.btl_chr_max; i++ ){
				// Enemy models use slots from 8 upward, so the first enemy, at index btl_ply_max,
				// goes to slot 8. emy_pos_get receives the area number less 9, and
				// btl_chr_pos_ofsz adds a per-enemy z offset.
				M_postTranslate2( 8 + i - app.btl_ply_max,
									emy_pos_get( app, i, app.btl_chr_area[i] - 9, 0 ),
									emy_pos_get( app, i, app.btl_chr_area[i] - 9, 1 ) - 60.0f,
									emy_pos_get( app, i, app.btl_chr_area[i] - 9, 2 ) + app.btl_chr_pos_ofsz[i] );

				app.btl_chr_def_trans[ i ] = new Vector3( emy_pos_get( app, i, app.btl_chr_area[i] - 9, 0 ), emy_pos_get( app, i, app.btl_chr_area[i] - 9, 1 ) - 60.0f, emy_pos_get( app, i, app.btl_chr_area[i] - 9, 2 ) + app.btl_chr_pos_ofsz[i] );
			}
		}
	}

	private void	btl_end_fbx_mov_reset( GameLib app )
	{
		int	i;
		for( i = 0; i < app.btl_ply_max; i++ ){
			if( app.btl_chr_alpha[ i ] != 0 ){
				// This is the same loop as btl_end_fbx_mov without the 60 drop on the model.
				// btl_chr_def_trans below still gets the lowered y, the same value btl_end_fbx_mov
				// stores.
				M_postTranslate2( 0 + app.scr_hensu[ 269 + i ],
									app.btl_chr_pos_dat[ i, 0 ],
									app.btl_chr_pos_dat[ i, 1 ],
									app.btl_chr_pos_dat[ i, 2 ] );

				app.btl_chr_def_trans[ i ] = new Vector3( app.btl_chr_pos_dat[ i, 0 ], app.btl_chr_pos_dat[ i, 1 ] - 60.0f, app.btl_chr_pos_dat[ i, 2 ] );
			}
		}

		if( app.btl_short_cut_num < KEY_DIR_4 ){
			for( i = app.btl_ply_max; i < app.btl_chr_max; i++ ){
				M_postTranslate2( 8 + i - app.btl_ply_max,
									emy_pos_get( app, i, app.btl_chr_area[i] - 9, 0 ),
									emy_pos_get( app, i, app.btl_chr_area[i] - 9, 1 ),
									emy_pos_get( app, i, app.btl_chr_area[i] - 9, 2 ) + app.btl_chr_pos_ofsz[i] );

				app.btl_chr_def_trans[ i ] = new Vector3( emy_pos_get( app, i, app.btl_chr_area[i] - 9, 0 ), emy_pos_get( app, i, app.btl_chr_area[i] - 9, 1 ) - 60.0f, emy_pos_get( app, i, app.btl_chr_area[i] - 9, 2 ) + app.btl_chr_pos_ofsz[i] );
			}
		}
	}
}
