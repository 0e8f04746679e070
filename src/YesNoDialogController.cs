using UnityEngine.UI;
using NM = NetworkManager;
using GM = GameManager;
using GS = GameSparks;
using UniRx;
using UnityEngine;

public class YesNoDialogController : MonoBehaviour
{

}
