/*
 * Holds per-stage settings placed in a scene: the camera path and look target, the music and its
 * volume, and an opening time. The path and the line to the target are drawn as editor gizmos.
 */
using UnityEngine;

public class StageConfig : MonoBehaviour {
    
	// stageの視点移動のレール
	public Transform[] lookPath;
	
	// カメラが注視する相手
	public Transform lookTarget;

	// 再生するBGM
	public AudioClip playingBgm;

	public float gameBgmVolume = 1f;

	// 登場する時間
	public float OpeneingTime = 5f;

	
	// getter
	public Transform[] GetLookPath()
	{		
		return lookPath;
	}
	
	public Transform GetLookTarget()
	{
		return lookTarget;
	}
	
	// 視点移動するパスの可視化
	void OnDrawGizmos()
	{
		
		iTween.DrawPath(lookPath, Color.cyan); // パス
		
		// 注視対象の線を引く
		Gizmos.color = Color.black;
		Gizmos.DrawLine(transform.position, lookTarget.position);
	}

	
}
