/*
 * MonoBehaviour with no members, so adding it adds no behaviour.
 */
using UnityEngine;

public class NcDisableDelayActive : MonoBehaviour
{

}
