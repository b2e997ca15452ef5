/*
 * Component whose enable and disable hooks are empty; it holds no state.
 */
using UnityEngine;

public class TokenHuntPromoUI : MonoBehaviour
{

	private void OnEnable()
    {
    }

	private void OnDisable()
    {
    }
}
