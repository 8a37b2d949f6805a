/*
 * A paged view of the children under "Content", with a counter text reading "current/total". Page
 * changes from the PageNavigator child are relayed to OnPage listeners and update the counter.
 * Page swaps are animated: PrepareSwapPage must be called before the content changes, to snapshot
 * the current items as clones. SwapPage(dir) then slides the clones out while the live items slide
 * in from the other side, fading each by horizontal position. OnEnable caches the children and
 * their rest positions, which both animations use.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using solvodex;

public class PageView : MonoBehaviour 
{
    public delegate void OnPageDelegate(int index);
    public OnPageDelegate OnPage;

    private ComRef<PageNavigator> _pageNav;
    private ComRef<RectTransform> _content;
    private ComRef<SolvodexUIText> _pageText;
    private Vector3[] _refLocations;
    private GameObject[] _items;

    public int PageCount
    {
        get{ return _pageNav.Ref.PageCount; }
        // Setting the count also resyncs _currentPage from the navigator and refreshes the counter
        // text.
        set{ _pageNav.Ref.PageCount = value; _currentPage = _pageNav.Ref.CurrentPageIndex; UpdatePageText(); }
    }

    public int CurrentPageIndex
    {
        get{ return _pageNav.Ref.CurrentPageIndex; }
        set{ _pageNav.Ref.CurrentPageIndex = value; }
    }

    void OnEnable()
    {
        _pageNav = new ComRef<PageNavigator>(delegate(){
            return transform.Find("PageNavigator").GetComponent<PageNavigator>();
        });

        _content = new ComRef<RectTransform>(delegate(){
            return transform.Find("Content").transform as RectTransform;
        });

        _pageNav.Ref.OnPage = OnPageHandler;

        _pageText = new ComRef<SolvodexUIText>(delegate(){
            return transform.Find("SolvodexUIText").GetComponent<SolvodexUIText>();
        });

        // _items and _refLocations share child order, so index i is both an item and its rest
        // position for the animations.
        _refLocations = new Vector3[_content.Ref.childCount];
        _items = new GameObject[_content.Ref.childCount];
        for (int i = 0; i < _refLocations.Length; ++i)
        {
            _items[i] = _content.Ref.GetChild(i).gameObject;
            _refLocations[i] = _content.Ref.GetChild(i).localPosition;
        }
    }

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// Zero-based; the counter shows it plus one.
    /// </summary>
    public int _currentPage = 0;
    void UpdatePageText()
    {
        // A zero count is raised to 1 through the setter, which re-enters this method once; so
        // count 0 on page 0 shows "1/1".
        if(PageCount == 0)
        {
            PageCount++;
        }

        _pageText.Ref.TextString =  (_currentPage+1).ToString() + "/" + PageCount.ToString();
    }

    public void OnPageHandler(int index)
    {
        // A repeated index is ignored, so OnPage fires only on a real change.
        if(_currentPage == index)
        {
            return;
        }

        _currentPage = index;
        if(OnPage != null)
        {
            OnPage(index);
        }

        UpdatePageText();
    }


    /// <summary>
    /// PageOffset is the horizontal slide distance in local units; AnmDuration is the slide time in
    /// seconds.
    /// </summary>
    public float PageOffset = 300.0f;
    public float AnmDuration = 0.5f;

    GameObject[] _cloneItems;

    public void PrepareSwapPage()
    {
        // Stopping the coroutines can leave old clones undestroyed, so they are removed here
        // before new ones are made.
        StopAllCoroutines();

        // clean clone items
        if(_cloneItems != null)
        {
            for (int i = 0; i < _cloneItems.Length; ++i)
            {
                Destroy(_cloneItems[i]);
            }
        }

        _cloneItems = new GameObject[_content.Ref.childCount];
        for (int i = 0; i < _content.Ref.childCount; ++i)
        {
            // Cloned under this transform with world position kept, so each copy sits where its
            // original appears while the original's content changes.
            _cloneItems[i] = GameObject.Instantiate(_items[i], transform, true) as GameObject; 
        }
    }

    public void SwapPage(int dir)
    {        
        // Both run at once and move the same way: for dir 1 the old page exits to the right and
        // the new one enters from the left.
        StartCoroutine(FadeoutOldPage(_cloneItems, dir));
        StartCoroutine(FadeinNewPage(_items, dir));
    }

    float PositionToAlpha(Vector3 pos)
    {
        // Alpha falls linearly over the last 100 units inside the half width. Example: width 600
        // gives inner 300; x 200 or less gives 1, x 250 gives 0.5, and x 300 or more gives 0.
        float inner = (transform as RectTransform).rect.width/2;
        float outer = inner + 100;

        float x = Mathf.Abs(pos.x);

		return Mathf.Clamp((- (x - inner) / (outer - inner)), 0, 1);
    }

    void UpdateItemAlpha(GameObject item, float alpha)
    {
        // Changes only the alpha of every Graphic in the item and its children, keeping their RGB.
        Graphic[] graphics = item.GetComponentsInChildren<Graphic>();

        foreach (Graphic g in graphics)
        {
            Color c = g.color;
            c.a = alpha;
            g.color = c;
        }
    }


    IEnumerator FadeinNewPage(GameObject[] items, int dir)
    {
        // Waits one frame before moving anything.
        yield return null;

        float[] startX = new float[items.Length];
        for(int i = 0; i < items.Length; ++i)
        { 
            startX[i] = _refLocations[i].x; 
        }
        float distance = PageOffset * dir;

        float t = 0;
        while(t <= AnmDuration)
        {
            t += Time.deltaTime;
            float dx = distance * Mathf.Clamp01(t/AnmDuration);

            for(int i = 0; i < items.Length; ++i)
            {
                // Starts PageOffset*dir before the rest position and ends on it. Example: rest 0,
                // offset 300, dir 1 moves from -300 to 0.
                float x = startX[i] + dx - PageOffset * dir;
                Vector3 pos = items[i].transform.localPosition;
                pos.x = x;
                items[i].transform.localPosition = pos;

                float alpha = PositionToAlpha(pos);
                UpdateItemAlpha(items[i], alpha);                
            }

            yield return null;
        }


        yield return null;

        for(int i = 0; i < items.Length; ++i)
        { 
            // Puts every item exactly at its rest position once the slide ends.
            items[i].transform.localPosition = _refLocations[i]; 
        }
    }



    IEnumerator FadeoutOldPage(GameObject[] items, int dir)
    {
        yield return null;

        float[] startX = new float[items.Length];
        for(int i = 0; i < items.Length; ++i)
        { 
            startX[i] = _refLocations[i].x; 
        }
        float distance = PageOffset * dir;

        float t = 0;
        while(t <= AnmDuration)
        {
            t += Time.deltaTime;
            float dx = distance * Mathf.Clamp01(t/AnmDuration);

            for(int i = 0; i < items.Length; ++i)
            {
                // Moves from the rest position to rest plus PageOffset*dir, so it fades out as it
                // leaves the centre.
                float x = startX[i] + dx;
                Vector3 pos = items[i].transform.localPosition;
                pos.x = x;
                items[i].transform.localPosition = pos;

                float alpha = PositionToAlpha(pos);
                UpdateItemAlpha(items[i], alpha);
            }

            yield return null;
        }


        for(int i = 0; i < items.Length; ++i)
        {
            // The clones exist only for this animation and are destroyed when it ends.
            Destroy(items[i]);
        }
    }

}
