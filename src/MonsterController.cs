/*
 * Moves a monster in a straight line from a start point toward an end point at a fixed speed each
 * frame while moving, and tells RoomMonsterRoot once it arrives. StartMoving and StopMoving toggle
 * the movement, and ResetMonster puts it back at the start and shows its visual. After arrival it
 * stays stopped until it is reset.
 */
using UnityEngine;

public class MonsterController : MonoBehaviour
{
    [SerializeField] private float _moveSpeed = 0.4f;

    [Header("Movement")]
    [SerializeField] private Transform _startPoint;
    [SerializeField] private Transform _endPoint;

    [Header("Visual")]
    [SerializeField] private GameObject _monsterVisual;

    private RoomMonsterRoot _root;
    private bool _isMoving;
    private bool _hasReachedPlayer;

    public bool IsMoving => _isMoving;
    public bool HasReachedPlayer => _hasReachedPlayer;
    /// <summary>
    /// Fraction of the start-to-end distance covered, clamped to 0..1. For example, with 10 units
    /// in total and 2.5 left it returns 0.75, and coincident points give 1.
    /// </summary>
    public float Progress
    {
        get
        {
            float totalDistance = Vector3.Distance(_startPoint.position, _endPoint.position);
            if (totalDistance <= 0f) return 1f;
            float remaining = Vector3.Distance(transform.position, _endPoint.position);
            return Mathf.Clamp01(1f - (remaining / totalDistance));
        }
    }

    public void Initialize(RoomMonsterRoot root)
    {
        _root = root;
        ResetMonster();
    }

    private void Update()
    {
        if (!_isMoving || _hasReachedPlayer) return;

        transform.position = Vector3.MoveTowards(transform.position, _endPoint.position, _moveSpeed * Time.deltaTime);

        // The 0.01 tolerance triggers the catch once the monster is in range; the flag set here
        // keeps it from firing again.
        if (Vector3.Distance(transform.position, _endPoint.position) <= 0.01f)
        {
            _hasReachedPlayer = true;
            _isMoving = false;
            _root.OnPlayerCaught();
        }
    }

    public void StartMoving()
    {
        if (_hasReachedPlayer) return;
        _isMoving = true;
    }

    public void StopMoving()
    {
        _isMoving = false;
    }

    public void ResetMonster()
    {
        _isMoving = false;
        _hasReachedPlayer = false;

        if (_startPoint != null)
        {
            transform.position = _startPoint.position;
            transform.rotation = _startPoint.rotation;
        }

        if (_monsterVisual != null)
            _monsterVisual.SetActive(true);
    }
}
