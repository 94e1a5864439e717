/*
 * Keeps one tappable object per poo position in the pet data, rebuilds them all when the poo item
 * changes, and turns a tap on one into a cleaning call on the pet. Each frame, Update reads the
 * pet data from the game handler. Sync then adds and removes objects so the dictionary matches
 * PooPositions, and unless gestures are off, CheckTap looks for a new tap. The dictionary maps
 * each position to the root object that carries the collider, which is how a raycast hit is traced
 * back to a position. Nothing happens while the pet data is null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the pet's poos where PooPositions puts them (with the look of the pet's poo item) and
/// lets a tap on one (pet's poo layer) clean it, while the gestures are enabled.
/// </summary>
public class PooManager : MonoBehaviour
{
    public static PooManager Instance;

    /// <summary>
    /// Keys are the positions from PooPositions. Values are the root objects that SpawnPoo builds,
    /// whose collider the tap raycast hits.
    /// </summary>
    private readonly Dictionary<SerializableVector3, GameObject> _poos = new Dictionary<SerializableVector3, GameObject>();
    /// <summary>
    /// Starts at 0, so the first Sync with a nonzero poo item id calls Refresh, which does nothing
    /// on an empty dictionary.
    /// </summary>
    private int _shownPooItemId;
    /// <summary>
    /// Set through EnableGesture. Only tap handling stops; the poos keep syncing.
    /// </summary>
    private bool _gestureEnabled = true;

    private void Awake()
    {
        Instance = this;
    }

    public void EnableGesture(bool enable)
    {
        _gestureEnabled = enable;
    }

    private void Update()
    {
        PetDataController data = GameHandler.Instance.PetDataController;
        if (data.PetData == null)
        {
            return;
        }
        Sync(data);
        if (_gestureEnabled)
        {
            CheckTap();
        }
    }

    /// <summary>
    /// Redraws every poo (after the poo item changed).
    /// </summary>
    public void Refresh()
    {
        // Only empties the view. The next Sync recreates every poo at its position with the
        // current item's animation.
        foreach (GameObject poo in _poos.Values)
        {
            Destroy(poo);
        }
        _poos.Clear();
    }

    private void Sync(PetDataController data)
    {
        // Refresh runs before the new id is stored, so the loops below spawn every poo again with
        // the new look in this same call.
        if (_shownPooItemId != data.PetData.PooItemId)
        {
            Refresh();
            _shownPooItemId = data.PetData.PooItemId;
        }
        // Stale positions are collected first because a dictionary cannot be changed while its
        // keys are enumerated. Example: shown {A, B} and data {B, C}: A is destroyed, C is spawned
        // and B is left as is.
        List<SerializableVector3> gone = new List<SerializableVector3>();
        foreach (SerializableVector3 position in _poos.Keys)
        {
            if (!data.PooPositions.Contains(position))
            {
                gone.Add(position);
            }
        }
        foreach (SerializableVector3 position in gone)
        {
            Destroy(_poos[position]);
            _poos.Remove(position);
        }
        foreach (SerializableVector3 position in data.PooPositions)
        {
            if (!_poos.ContainsKey(position))
            {
                _poos[position] = SpawnPoo(position, data.PetData.PooItemId);
            }
        }
    }

    private GameObject SpawnPoo(SerializableVector3 position, int pooItemId)
    {
        GameObject poo = new GameObject("Poo");
        // CheckTap's raycast filters by PetConstants.PooLayerMask, so this layer must be in that
        // mask for a tap to reach the poo.
        poo.layer = 9;
        poo.transform.position = position.ToVector3();
        // The collider sits on the root, the object stored in _poos, so CheckTap can match
        // hit.collider.gameObject against the dictionary values.
        poo.AddComponent<BoxCollider2D>();
        GameObject clip = Instantiate(AnimationResourceLibrary.Instance.GetPooAnimation(PooAnimName(pooItemId)));
        // Keeping local placement with false and zeroing the position centres the animation on the
        // poo.
        clip.transform.SetParent(poo.transform, false);
        clip.transform.localPosition = Vector3.zero;
        clip.SetActive(true);
        return poo;
    }

    /// <summary>
    /// The poo item's name in lower case with underscores ("Golden poo" → "golden_poo").
    /// </summary>
    private static string PooAnimName(int pooItemId)
    {
        ItemInfo info;
        if (ItemManager.Instance != null && ItemManager.Instance.ItemsInfos.TryGetValue(pooItemId, out info))
        {
            return info.Name.ToLowerInvariant().Replace(' ', '_');
        }
        // Fallback when ItemManager is absent or has no info for the id.
        return "poo";
    }

    private void CheckTap()
    {
        Vector3 screenPosition;
        // A touch that just began wins. The mouse counts only when there is no touch at all.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            screenPosition = Input.GetTouch(0).position;
        }
        else if (Input.touchCount == 0 && Input.GetMouseButtonDown(0))
        {
            screenPosition = Input.mousePosition;
        }
        else
        {
            return;
        }
        // A tap over a UI element is left to the UI and cleans nothing.
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        // A zero direction makes this a point test at the tap's world position.
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(screenPosition), Vector2.zero, Mathf.Infinity, PetConstants.PooLayerMask);
        if (hit.collider == null)
        {
            return;
        }
        // The hit object is matched against the values to recover its position key, which the pet
        // needs to clean that poo. A collider that is not in the dictionary does nothing.
        foreach (KeyValuePair<SerializableVector3, GameObject> poo in _poos)
        {
            if (poo.Value == hit.collider.gameObject)
            {
                Pelnerix.OMG.Audio.AudioManager.Play("event:/GUI/GUI_Furniture");
                Pet.Instance.OnPooCleaned(poo.Key);
                return;
            }
        }
    }
}
