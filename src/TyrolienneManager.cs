/*
 * Owns every zipline post: it spawns posts for placement, installation and loading, keeps them in
 * _instanciedZipLine, and saves and restores their transforms. TyrolienneController calls
 * NewZipline, ContinueZipline, ReplaceZipline and RemoveZipLine as a pair moves from placement to
 * installation or removal. The order of the list is what pairs the posts again on load.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TyrolienneManager : Singleton<TyrolienneManager>
{
    public List<TyrolienneController> _instanciedZipLine = new List<TyrolienneController>();

    public GameObject ZipLinePrefab;

    public override void Initialization(bool newGame, DataManager dataManager)
	{
		base.Initialization(newGame, dataManager);
		if (!newGame)
        {
            // Each entry is read as six floats: local position, then local Euler angles.
            List<List<float>> loadPositions = LoadProperty<List<List<float>>>("ZiplinePositions");
            // Consecutive entries form a pair; with 5 entries the pairs are 0-1 and 2-3, and entry
            // 4 is skipped.
            for (int i = 0; i + 1 < loadPositions.Count; i += 2)
            {
                var zipLine1 = Instantiate(ZipLinePrefab, transform).GetComponentInChildren<TyrolienneController>();
                var zipLine2 = Instantiate(ZipLinePrefab, transform).GetComponentInChildren<TyrolienneController>();
                zipLine1.transform.localPosition = new Vector3(loadPositions[i].ElementAt(0), loadPositions[i].ElementAt(1), loadPositions[i].ElementAt(2));
                zipLine1.transform.localEulerAngles = new Vector3(loadPositions[i].ElementAt(3), loadPositions[i].ElementAt(4), loadPositions[i].ElementAt(5));
                zipLine2.transform.localPosition = new Vector3(loadPositions[i+1].ElementAt(0), loadPositions[i+1].ElementAt(1), loadPositions[i+1].ElementAt(2));
                zipLine2.transform.localEulerAngles = new Vector3(loadPositions[i+1].ElementAt(3), loadPositions[i+1].ElementAt(4), loadPositions[i+1].ElementAt(5));
                // Only zipLine1 runs SetData, which also points zipLine2 back to it.
                zipLine1.otherPost = zipLine2;
                zipLine1.SetData();
                zipLine1.SetCable();
                InfoBulleV2.Access.ToggleBubble(false);
                _instanciedZipLine.Add(zipLine1);
                _instanciedZipLine.Add(zipLine2);
            }
        }
	}

	public override void Save(DataManager dataManager)
	{
		base.Save(dataManager);
		// The save follows the list order, so partners must sit next to each other; the two
		// ReplaceZipline calls in AssignNormalMaterial append them back to back.
		SaveProperty(_instanciedZipLine.Select(z => UtilityClass.TransformToFloatArray(z.transform).ToList()).ToList(), "ZiplinePositions");

	}
    /// <summary>
    /// Spawns a post at the given position, registers it and starts its placement through Init.
    /// </summary>
    public TyrolienneController NewZipline(Vector3 position)
    {
        TyrolienneController newPost = Instantiate(ZipLinePrefab, transform).GetComponentInChildren<TyrolienneController>();
        newPost.transform.position = position;
        _instanciedZipLine.Add(newPost);
        newPost.Init();
        return newPost;
    }

    public void ContinueZipline(TyrolienneController previousZipLIne)
    {
        TyrolienneController newPost = Instantiate(ZipLinePrefab, transform).GetComponentInChildren<TyrolienneController>();
        newPost.transform.position = previousZipLIne.transform.position;
        _instanciedZipLine.Add(newPost);
        previousZipLIne.Connect(newPost);
    }

    /// <summary>
    /// Returns null when given no post; Unity's bool test also treats a destroyed object as null.
    /// </summary>
    public TyrolienneController ReplaceZipline(TyrolienneController previousZipLIne)
    {
        TyrolienneController newPost = null;
        if (previousZipLIne)
        {
            newPost = Instantiate(ZipLinePrefab, transform).GetComponentInChildren<TyrolienneController>();
            newPost.transform.position = previousZipLIne.transform.position;
            _instanciedZipLine.Add(newPost);
        }
        return newPost;
    }

    public void RemoveZipLine(TyrolienneController post)
    {

        if (post)
        {
            // Only this post's own link is cleared, so the controller's callers remove both posts
            // of a pair.
            post.otherPost = null;
            _instanciedZipLine.Remove(post);
            Destroy(post.gameObject);
        }
    }
}
