/*
 * Stores a Vector3's three floats in a [Serializable] class. Implicit conversions in both
 * directions let Vector3 and SerVector3 be assigned to each other directly.
 */
using UnityEngine;

[System.Serializable]
public class SerVector3
{
    public float x;
    public float y;
    public float z;

    public SerVector3(Vector3 value)
    {
        this.x = value.x;
        this.y = value.y;
        this.z = value.z;
    }

    /// <summary>
    ///隐式转换
    /// </summary>
    public static implicit operator Vector3(SerVector3 value)
    {
        return new Vector3(value.x, value.y, value.z);
    }

    public static implicit operator SerVector3(Vector3 value)
    {
        return new SerVector3(value);
    }


}
