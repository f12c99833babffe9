/*
 * An empty MonoBehaviour: it has no fields, methods or callbacks.
 */
using UnityEngine;

public class ChartBoostGUIManager : MonoBehaviour
{

}
