/*
 * Builds the background shop list and keeps its currency label current: Start clears the grid and
 * creates one BackgroundCellObject per asset bundle name, each priced at 10, and OnEnable
 * refreshes the balance and every row when the panel is shown again. Cells reach back here for the
 * currency label and preview panel.
 */
using UnityEngine;
using NNetworkAccount;

public class BackgroundSelector : MonoBehaviour 
{
	private int amountAvailable;
	public UILabel currencyLabel;
	public UIScrollView scrollView;
	public UIGrid grid;
	public GameObject bgPreviewPrefab;
	public GameObject previewPanel;
	public UITexture previewTexture;

	void Start()
	{
		amountAvailable = AssetBundlingConstants.assetBundleNames.Length;
		foreach (Transform child in grid.transform)
		{	
			Destroy(child.gameObject);
		}
		grid.repositionNow = true;
		scrollView.ResetPosition();
		
		for(int i = 0; i < amountAvailable; ++i)
		{
			GameObject entry = (GameObject)Instantiate(bgPreviewPrefab);
			entry.transform.parent = grid.transform;
			entry.transform.localPosition = Vector3.zero;
			entry.transform.localScale = Vector3.one;
			entry.GetComponent<BackgroundCellObject>().Init(this, i, 10);
			grid.repositionNow = true;
			scrollView.ResetPosition();
		}
		grid.repositionNow = true;
		scrollView.ResetPosition();
	}
	
	/// <summary>
	/// In Unity OnEnable also runs before Start on first activation, so it then refreshes whatever
	/// children the grid already holds.
	/// </summary>
	void OnEnable()
	{
		currencyLabel.text =  NetworkAccount.Instance.GetCurrenceyBalance() + "" + string.Empty;
		
		foreach(Transform child in  grid.transform)
		{
			child.GetComponent<BackgroundCellObject>().Refresh();
		}
	}
	
	public void ClosePreview()
	{
		previewPanel.SetActive(false);
	}
	
	public void CloseButton()
	{
		gameObject.SetActive(false);
	}
}
