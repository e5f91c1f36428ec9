/*
 * Unity component with no fields or methods of its own, so it adds no behaviour.
 */
using UnityEngine;

public class InGameSettingsMenu : MonoBehaviour
{
}
