/*
 * Holds a blackout object reference and an InitUI method with an empty body.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using GameSparks.Core;
using GameSparks.Api.Requests;

public class GameInitializationController : MonoBehaviour {
	
	public GameObject blackOut;

	public void InitUI () {
	}
}
