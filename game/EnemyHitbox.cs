/*
 * Damages a player who enters this trigger collider by calling DamageFromEnemy with the Enemy
 * component of the parent object.
 */
using UnityEngine;

public class EnemyHitbox : MonoBehaviour
{
    private LayerMask _playerLayer;
    private Enemy _enemy;
    
    // Start is called before the first frame update
    void Start()
    {
        // Holds the layer index; comparing it with gameObject.layer goes through LayerMask's int
        // conversion.
        _playerLayer = LayerMask.NameToLayer("Player");
        _enemy = transform.parent.GetComponent<Enemy>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == _playerLayer)
        {
            Debug.Log("Damaging player!");
            other.gameObject.GetComponent<Player>().DamageFromEnemy(_enemy);
        }
    }
}
