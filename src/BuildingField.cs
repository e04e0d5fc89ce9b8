/*
 * Keeps a set of field slots whose models mirror this building's productions: growing, finished or
 * empty. SetFields turns the productions into model names and swaps only the slots that don't
 * already match. It also shows the finished display when any production is done. ChangeState is
 * ignored until LateStart or OnEnable clears isChangingState. The highlight methods enlarge the
 * empty slot nearest the pointer and then restore all slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingField : BuildingMoveable
{
    [SerializeField]
    private GameObject particleHarvest;
    [SerializeField]
    private GameObject particleFinished;
    [SerializeField]
    private List<Field> fields;

    /// <summary>
    /// Starts true so that ChangeState does nothing before LateStart or OnEnable clears it.
    /// </summary>
    private bool isChangingState = true;

    public override void LateStart()
    {
        isChangingState = false;
        SetFields();
        // Jitters each sign by up to ±0.2 on x and z and gives it a random spin, so the signs
        // don't line up.
        foreach (Field f in fields)
        {
            f.SignTrans.position += new Vector3(-0.2f + 0.4f * Random.value, 0f, -0.2f + 0.4f * Random.value);
            f.SignTrans.localEulerAngles = new Vector3(180, 0, 360f * Random.value);
        }
    }

    /// <summary>
    /// Replaces the base OnEnable, so the display is not re-shown here.
    /// </summary>
    protected override void OnEnable()
    {
        isChangingState = false;
    }

    public override void ChangeState(BuildingActionState buildingState)
    {
        if (buildingState == BuildingActionState.Production && !isChangingState)
        {
            SetFields();
        }
    }

    private void SetFields()
    {
        List<ProductionManager.Production> prods = ProductionManager.Productions.FindAll(obj => obj.BuildingID == data.ID);

        List<string> modelNames = new List<string>();
        foreach (var prod in prods)
        {
            // A name ends in 2 when the production's duration has run out, otherwise in 1; padding
            // slots use the empty name.
            modelNames.Add("Field_" + prod.ItemID + "_" + (prod.Duration <= 0 ? "2" : "1"));
        }

        while (modelNames.Count < fields.Count)
            modelNames.Add("Field_0_0");

        List<int> goodToChange = new List<int>();
        for (int i = 0; i < fields.Count; i++)
        {
            // A slot whose current name is still needed keeps its model and uses up that name.
            // Slots without a match are queued and receive the leftover names in order. Example:
            // slot names Field_5_1, Field_0_0, Field_0_0 and target names Field_5_2, Field_0_0,
            // Field_0_0 change only slot 0, to Field_5_2.
            if (!modelNames.Remove(fields[i].FieldTrans.name))
                goodToChange.Add(i);
        }

        for (int i = 0; i < goodToChange.Count; i++)
        {
            ChangeModel(goodToChange[i], modelNames[i]);
        }

        if (!GameManager.ActualVisitedFriendID.HasValue)
            SetFinishedDisplay(ProductionManager.Productions.Exists(obj => obj.BuildingID == this.data.ID.Value && obj.Duration <= 0));
    }

    private void ChangeModel(int modelID, string newModelName)
    {
        if (fields[modelID].FieldTrans.name != newModelName)
        {
            bool empty = newModelName == "Field_0_0";
            bool is1X2 = newModelName.EndsWith("2", System.StringComparison.Ordinal);

            // Loads the prefab from Resources under Fields/, using Field_24_2 when the name has no
            // prefab.
            GameObject go = (GameObject)Resources.Load("Fields/" + newModelName) ?? (GameObject)Resources.Load("Fields/Field_24_2");
            // The new model keeps the old slot's x, z and scale, and takes the prefab's rotation
            // at height 0.01.
            Vector3 pos = new Vector3(fields[modelID].FieldTrans.position.x, 0.01f, fields[modelID].FieldTrans.position.z);
            Quaternion rot = go.transform.rotation;
            Vector3 size = fields[modelID].FieldTrans.localScale;
            Destroy(fields[modelID].FieldTrans.gameObject);
            fields[modelID].FieldTrans = Instantiate(go, pos, rot).transform;
            fields[modelID].FieldTrans.name = newModelName;
            fields[modelID].FieldTrans.parent = transform;
            fields[modelID].FieldTrans.localScale = size;
            fields[modelID].Field2Trans.GetComponent<Renderer>().enabled = true;
            // An empty slot hides the second renderer, plays the harvest particle and drops the
            // sign back in.
            if (empty)
            {
                fields[modelID].Field2Trans.GetComponent<Renderer>().enabled = false;
                Instantiate(particleHarvest, fields[modelID].FieldTrans.transform.position, Quaternion.identity);
                StartCoroutine(ShowFieldSignCoroutine(modelID));
            }
            else
            {
                fields[modelID].SignTrans.gameObject.SetActive(false);
                // A name ending in 2 also gets the finished particle, parented to the new model so
                // it is removed along with it.
                if (is1X2)
                {
                    GameObject go2 = Instantiate(particleFinished, pos, particleFinished.transform.rotation);
                    go2.transform.parent = fields[modelID].FieldTrans;
                }
            }
            // While this building is selected in production mode, the new model is put on the
            // selected layer.
            if (GameManager.ActualGameState == GameManager.GameState.Production && GameManager.SelectedBuilding == this)
            {
                fields[modelID].FieldTrans.gameObject.layer = LayerMask.NameToLayer("SelectedBuilding");
            }
        }
    }

    public void HighlightFieldForProduction()
    {
        RaycastHit hit;
        int layerMask = 1 << LayerMask.NameToLayer("Floor");
        // Casts from the last input position against the Floor layer only; the method does nothing
        // when the ray misses.
        if (Physics.Raycast(CameraController.TheCamera.ScreenPointToRay(InputManager.LastPosition), out hit, Mathf.Infinity, layerMask))
        {
            // Moves non-empty slots to the front. Among empty slots the one nearest the hit point
            // goes last, because a closer x returns 1. Pairs of non-empty slots compare as equal.
            fields.Sort((x, y) =>
            {
                if ((x.FieldTrans.name == "Field_0_0" || y.FieldTrans.name == "Field_0_0") && x != y)
                {
                    if (x.FieldTrans.name != "Field_0_0")
                        return -1;
                    else if (y.FieldTrans.name != "Field_0_0")
                        return 1;
                    else
                        return ((Vector3.Distance(hit.point, x.FieldTrans.position) < Vector3.Distance(hit.point, y.FieldTrans.position)) ? 1 : -1);
                }
                else
                    return 0;
            });
            if (fields.Exists(obj => obj.FieldTrans.name == "Field_0_0"))
            {
                // The last slot is the nearest empty one. It is scaled to 1.25 and raised to
                // 0.025, and the other slots go back to scale 1 at 0.01.
                fields[fields.Count - 1].FieldTrans.localScale = Vector3.one * 1.25f;
                fields[fields.Count - 1].FieldTrans.position = new Vector3(fields[fields.Count - 1].FieldTrans.position.x, 0.025f, fields[fields.Count - 1].FieldTrans.position.z);
            }
            for (int i = fields.Count - 2; i >= 0; i--)
            {
                fields[i].FieldTrans.localScale = Vector3.one;
                fields[i].FieldTrans.position = new Vector3(fields[i].FieldTrans.position.x, 0.01f, fields[i].FieldTrans.position.z);
            }
        }
    }

    public void ResetHighlightForProduction()
    {
        for (int i = 0; i < fields.Count; i++)
        {
            fields[i].FieldTrans.localScale = Vector3.one;
            fields[i].FieldTrans.position = new Vector3(fields[i].FieldTrans.position.x, 0.01f, fields[i].FieldTrans.position.z);
        }
    }

    private IEnumerator ShowFieldSignCoroutine(int modelID)
    {
        var sign = fields[modelID].SignTrans;
        sign.gameObject.SetActive(true);
        // Starts the sign 8 to 13 units above the field and drops it at 8 units per second.
        // Example: from a height of 10 it lands after about 1.25 seconds and then snaps to 0.02.
        sign.position = fields[modelID].FieldTrans.position + new Vector3(-0.2f + 0.4f * Random.value, 8f + 5f * Random.value, -0.2f + 0.4f * Random.value);
        sign.localEulerAngles = new Vector3(180, 0, 360f * Random.value);
        while (sign.position.y > 0.03)
        {
            sign.position -= new Vector3(0, 8f * Time.deltaTime, 0);
            yield return null;
        }
        sign.position = new Vector3(sign.position.x, 0.02f, sign.position.z);
    }

    [System.Serializable]
    class Field
    {
        [SerializeField]
        public Transform FieldTrans;
        [SerializeField]
        public Transform Field2Trans;
        [SerializeField]
        public Transform SignTrans;
    }
}
