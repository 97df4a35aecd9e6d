using UnityEngine;
public class Simple_rotate : MonoBehaviour{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Degrees per second on local axes; dir's length also scales speed.
        transform.Rotate(dir * speed * Time.deltaTime);
    }

    public float speed = 10.0f;
    /// <summary>
    /// Zero by default, so nothing turns until set.
    /// </summary>
    public Vector3 dir; 

}
