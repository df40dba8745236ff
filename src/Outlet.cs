/*
 * Stops the cart when "train_2_01" enters this trigger, but only while CarController reports
 * NeedToStop.
 */
using UnityEngine;

public class Outlet : MonoBehaviour {

	void OnTriggerEnter(Collider collider)
    {
        if (collider.transform.name == "train_2_01" && CarController._CarController.NeedToStop)
        {
            CarController._CarController.CartStop();
        }
    }
}
