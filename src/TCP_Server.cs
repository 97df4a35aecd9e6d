using UnityEngine;

/// <summary>
/// Holds the markers that travel with the earth.
/// </summary>
public class TCP_Server : SingletonBase<TCP_Server>
{
    public RectTransform[] Particles;
}
