/*
 * Lays out effect prefabs in a preview grid. Each prefab is instantiated at a column and row
 * offset with a text label showing its name. Prefabs carrying an NcAutoDestruct also get an
 * FXRecreator agent that respawns them once per lifetime.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FXTest : MonoBehaviour
{
	[SerializeField]
	private List<Transform> fxPrefabsList;

	[SerializeField]
	private float offsetX;

	[SerializeField]
	private float offsetY;

	[SerializeField]
	private int maxColls;

	[SerializeField]
	private Text effectInfoLabelPrefab;

	private int coll;

	private int row;

	public void Start()
	{
		CreateEffects();
	}

	private void CreateEffects()
	{
		for (int i = 0; i < this.fxPrefabsList.Count; i++)
		{
			Transform t = this.fxPrefabsList [i];

			Transform newInstance = (Transform)Instantiate(t);

			// coll and row are fields, so the grid position carries over from one prefab to the
			// next.
			newInstance.localPosition = new Vector3(this.coll * offsetX, this.row * offsetY, 0);

			newInstance.localRotation = Quaternion.identity;

			Text effectInfoLabelInstance = (Text)Instantiate(this.effectInfoLabelPrefab);

			effectInfoLabelInstance.gameObject.SetActive(true);

			// Copies share the template label's parent, so they sit in the same UI hierarchy.
			effectInfoLabelInstance.transform.SetParent(this.effectInfoLabelPrefab.transform.parent);

			// The label is placed in world space, 4 units below its effect.
			effectInfoLabelInstance.transform.position = new Vector3(this.coll * offsetX, this.row * offsetY - 4, 0);

			effectInfoLabelInstance.transform.localScale = Vector3.one;

			effectInfoLabelInstance.text = t.name;

			NcAutoDestruct destructScript = t.GetComponent<NcAutoDestruct>();

			if (destructScript != null)
			{
				GameObject fxAgentInstance = new GameObject("fx." + t.name);

				// OnEnable runs inside AddComponent before TargetObject is set, so the agent's
				// first copy comes only after one full duration.
				FXRecreator fxRecreator = fxAgentInstance.AddComponent<FXRecreator>();

				// The agent copies the effect's transform, so respawns appear in the same grid
				// cell.
				fxRecreator.transform.localPosition = newInstance.localPosition;

				fxRecreator.transform.localScale = newInstance.localScale;

				fxRecreator.transform.localRotation = newInstance.localRotation;

				fxRecreator.DurationTime = destructScript.m_fLifeTime;

				fxRecreator.TargetObject = t;
			}

			this.coll++;

			// The test is coll > maxColls, so each row holds maxColls + 1 effects; with maxColls
			// 3, columns 0 to 3 fill before the row advances.
			if (this.coll > this.maxColls)
			{
				this.row++;

				this.coll = 0;
			}
		}

		// The template is hidden after the loop, so only the per-effect copies stay visible.
		this.effectInfoLabelPrefab.gameObject.SetActive(false);
	}
}
