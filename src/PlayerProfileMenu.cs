using UnityEngine;

public class PlayerProfileMenu : MonoBehaviour
{
}
