using UnityEngine;
using lib_flow;

/// <summary>
/// Join-table box with no behaviour of its own yet.
/// </summary>
public class JoinTableBox : MonoBehaviour
{
    private GameObject target;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void stopTimersAndAnimations()
    {

    }
}
