/*
 * Empty MonoBehaviour component; attaching it to an object adds no behaviour.
 */
using UnityEngine;
using App.Common;

public class StageObjectSound : MonoBehaviour {

}
