/*
 * Component whose Start and Update are empty; it holds no state.
 */
using UnityEngine;
using I2.Loc;
using TMPro;


namespace Assets.Scripts.Objects.Chests
{
public class ChestItemsConstants : MonoBehaviour
{

    void Start ()
    {
		
    }
	
    void Update ()
    {
		
    }
}
}
