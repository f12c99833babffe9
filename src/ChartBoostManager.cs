/*
 * A component with no members; adding it changes no behavior.
 */
using UnityEngine;

public class ChartBoostManager : MonoBehaviour
{

}
