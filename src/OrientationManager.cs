/*
 * Unity component that keeps a DeviceOrientation value in a private field.
 */
using UnityEngine;

public class OrientationManager : MonoBehaviour
{
    DeviceOrientation _orientation;

    
}
