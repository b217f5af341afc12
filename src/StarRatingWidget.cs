/*
 * Awake hides every star and sets its scale to zero; SetStarRating activates the first numStars
 * entries of starList and never hides any. Values of zero or below show none.
 */
using TalviNia;
using UnityEngine;

public class StarRatingWidget : MonoBehaviour
{
    public GameObject[] starList;
    
    void Awake()
    {
        for (int i = 0; i < starList.Length; i++)
        {
            starList[i].transform.localScale = Vector3.zero;
            starList[i].SetActive(false);
        }
    }

    void Update()
    {
        
    }

    public void SetStarRating(int numStars)
    {
        for (int i = 0; i < starList.Length; i++)
        {
            if (i < numStars)
            {
                starList[i].SetActive(true);
            }
        }
    }
}
