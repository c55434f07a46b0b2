/*
 * A debris piece that asks the parent highlight to ignore its renderer, removes itself once it
 * falls below a height of -50, and has its velocity limited every frame.
 */
using UnityEngine;
using MimeRia.Engine;

public class DestructiblePiece : MonoBehaviorGenerated
{
    protected Rigidbody _body;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        // Cached before base initialisation; Update skips the velocity clamp while it is null.
        _body = GetComponent<Rigidbody>();

        base.Initialization(newGame, dataManager);
        this.GetComponentInParent<HighLightInteractable>().AddMeshToIgnore(this.GetComponent<MeshRenderer>());
    }

    // Update is called once per frame

    private float maxVelocityX = 1;
    private float maxVelocityY = 0.2f;
    private float maxVelocityZ = 1;
    /// <summary>
    /// Horizontal speed is capped at 1 on X and Z and upward speed at 0.2, with no limit on
    /// falling: (3, 1, -2) becomes (1, 0.2, -1).
    /// </summary>
    void Update()
    {
        if (transform.position.y < -50)
        {
            Destroy(gameObject);
        }
        if (_body == null)
            return;
        if (Mathf.Abs(_body.velocity.x) > maxVelocityX)
            _body.velocity = new Vector3(Mathf.Sign(_body.velocity.x) * maxVelocityX, _body.velocity.y, _body.velocity.z);
        if (_body.velocity.y > maxVelocityY)
            _body.velocity = new Vector3(_body.velocity.x, maxVelocityY, _body.velocity.z);
        if (Mathf.Abs(_body.velocity.z) > maxVelocityZ)
            _body.velocity = new Vector3(_body.velocity.x, _body.velocity.y, Mathf.Sign(_body.velocity.z) * maxVelocityZ);
    }

    [EasyButtons.Button]
    public void ScaleNavMeshObstacle(float value)
    {
        GetComponent<UnityEngine.AI.NavMeshObstacle>().size = GetComponent<UnityEngine.AI.NavMeshObstacle>().size * value;
    }
}
