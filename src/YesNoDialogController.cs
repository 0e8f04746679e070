/*
 * Declares a MonoBehaviour component that has no fields or methods.
 */
using UnityEngine.UI;
using UniRx;
using UnityEngine;

public class YesNoDialogController : MonoBehaviour
{

}
