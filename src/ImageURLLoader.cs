/*
 * Puts remote images into UI Image components, one request at a time, with an in-memory cache
 * keyed by URL. Init seeds the cache with bundled sprites for the generated avatar URLs and a
 * facebook key. LoadImage queues requests, and LoadImageCoroutine serves the head of the queue. It
 * shows a loading animation, uses the cache or downloads and rounds the picture, then chains
 * itself for the next request.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Parse;
using System;

public class ImageURLLoader : MonoBehaviour {

    public NonHumanPlayerInfoGenerator NonHumanPlayerInfoGeneratorRef;

    /// <summary>
    /// Set in Init. The static LoadImage goes through it, so Init must run first.
    /// </summary>
    private static ImageURLLoader _instance;

    private List<ImageRequest> _requestQueue;
    /// <summary>
    /// A list scanned in order, not a dictionary. Entries are never removed, so it grows with each
    /// new URL.
    /// </summary>
    private List<SpriteByURL> _spriteCache;

    private class ImageRequest
    {
        public string URL;
        public Image ImageComponent;

        public ImageRequest(string url, Image imageComponent)
        {
            URL = url;
            ImageComponent = imageComponent;
        }
    }

    public class SpriteByURL
    {
        public string URL;
        public Sprite SpriteInst;

        public SpriteByURL(string URL, Sprite sprite)
        {
            this.URL = URL;
            SpriteInst = sprite;
        }
    }

    public static string FACEBOOK_IMAGE_KEY = "facebook";

    public Sprite[] PreloadedAvatars;
    public Sprite PreloadedFacebookImage;
    public Sprite UnsuccessfulLoadImage;
    public RectTransform LoadingAnimationPrefab;

    /// <summary>
    /// Pairs each male URL with PreloadedAvatars[i] and each female URL with PreloadedAvatars[male
    /// count + i]. With 3 male and 2 female URLs, that uses avatars 0–2 and 3–4. The array needs at
    /// least that many sprites.
    /// </summary>
    public void Init()
    {
        _instance = this;
        _requestQueue = new List<ImageRequest>();
        _spriteCache = new List<SpriteByURL>();

        for (int i = 0; i < NonHumanPlayerInfoGeneratorRef.MaleAvatarURLs.Length; i++)
        {
            _spriteCache.Add(new SpriteByURL(NonHumanPlayerInfoGeneratorRef.MaleAvatarURLs[i], PreloadedAvatars[i]));
        }
        for (int i = 0; i < NonHumanPlayerInfoGeneratorRef.FemaleAvatarURLs.Length; i++)
        {
            _spriteCache.Add(new SpriteByURL(NonHumanPlayerInfoGeneratorRef.FemaleAvatarURLs[i], PreloadedAvatars[i + NonHumanPlayerInfoGeneratorRef.MaleAvatarURLs.Length]));
        }
        _spriteCache.Add(new SpriteByURL(FACEBOOK_IMAGE_KEY, PreloadedFacebookImage));
    }

    /// <summary>
    /// A null URL is ignored, leaving the image as it is. A coroutine starts only when this request
    /// is the only one queued. Otherwise the running coroutine reaches it when it chains to the
    /// next request.
    /// </summary>
    public static void LoadImage(string URL, Image imageComponent)
    {
        if (URL == null)
        {
            return;
        }
        var request = new ImageRequest(URL, imageComponent);
        _instance._requestQueue.Add(request);

        if (_instance._requestQueue.Count == 1)
        {
            _instance.StartCoroutine(_instance.LoadImageCoroutine());
        }
    }

    /// <summary>
    /// The spinner fills the middle 60 percent of the target (anchors 0.2 to 0.8). The image is
    /// made transparent until its sprite is set.
    /// </summary>
    private IEnumerator LoadImageCoroutine()
    {
        var request = _requestQueue[0];
        var loadingAnimation = Instantiate(LoadingAnimationPrefab);
        loadingAnimation.SetParent(request.ImageComponent.transform);
        loadingAnimation.position = request.ImageComponent.transform.position;
        loadingAnimation.localScale = Vector3.one;
        loadingAnimation.anchorMin = new Vector2(0.2f, 0.2f);
        loadingAnimation.anchorMax = new Vector2(0.8f, 0.8f);
        loadingAnimation.anchoredPosition = Vector2.zero;

        request.ImageComponent.color = Color.clear;

        Sprite finalSprite = new Sprite();
        bool isCached = false;
        // The scan does not stop at a match, so a later entry with the same URL would win.
        for (int i = 0; i < _spriteCache.Count; i++)
        {
            if (_spriteCache[i].URL == request.URL)
            {
                finalSprite = _spriteCache[i].SpriteInst;
                isCached = true;
            }
        }
        // Failed downloads are cached too, as UnsuccessfulLoadImage under their URL, so later
        // requests for that URL get the fallback without a new download.
        if (!isCached)
        {
            var www = new WWW(request.URL);

            yield return www;

            if (!String.IsNullOrEmpty(www.error))
            {
                finalSprite = UnsuccessfulLoadImage;
            }
            else
            {
                Texture2D downloadedTexture = www.texture;
                Texture2D roundTexture = RoundedTexture(downloadedTexture);
                // Only the rounded copy is kept. The downloaded texture is destroyed once its
                // pixels are copied.
                Destroy(downloadedTexture);
                finalSprite = Sprite.Create(roundTexture, new Rect(0, 0, roundTexture.width, roundTexture.height), new Vector2(0.5f, 0.5f));
            }
            www.Dispose();

            _spriteCache.Add(new SpriteByURL(request.URL, finalSprite));
        }

        request.ImageComponent.sprite = finalSprite;
        request.ImageComponent.color = Color.white;
        Destroy(loadingAnimation.gameObject);

        // The head is removed only after it is served. The restart handles requests queued during
        // the download, so the queue keeps draining.
        _requestQueue.RemoveAt(0);
        if (_requestQueue.Count > 0)
        {
            StartCoroutine(LoadImageCoroutine());
        }
    }

    /// <summary>
    /// Crops the centre square, using the smaller side, then clears the pixels outside the corner
    /// arcs. The radius is 16 percent of the side, so a 100-pixel side gives 16. With r = 16,
    /// column 0 clears 16 rows, and column 8 clears 16 - round(0.866 * 16) = 2 rows.
    /// </summary>
    private Texture2D RoundedTexture(Texture2D originalTexture)
    {
        int squareSizeLength = Mathf.Min(originalTexture.width, originalTexture.height);

        var cornerRadius = Mathf.RoundToInt(squareSizeLength * 0.16f);

        Color[] pixelsArray = originalTexture.GetPixels(Mathf.FloorToInt((originalTexture.width - squareSizeLength) / 2), Mathf.FloorToInt((originalTexture.height - squareSizeLength) / 2), squareSizeLength, squareSizeLength);

        Texture2D newTexture = new Texture2D(squareSizeLength, squareSizeLength, TextureFormat.ARGB32, false);

        newTexture.SetPixels(pixelsArray);
        for (int i = 0; i < cornerRadius; i++)
        {
            // For column i, this clears cornerRadius - round(sin(acos((r-i)/r))*r) pixels,
            // mirrored to all four corners.
            float angle = Mathf.Acos((cornerRadius - i) / (float)cornerRadius);

            int roundingAmount = Mathf.RoundToInt(Mathf.Sin(angle) * cornerRadius);
            for (int j = 0; j < cornerRadius - roundingAmount; j++)
            {
                newTexture.SetPixel(i, j, Color.clear);
                newTexture.SetPixel(squareSizeLength - 1 - i, j, Color.clear);
                newTexture.SetPixel(i, squareSizeLength - 1 - j, Color.clear);
                newTexture.SetPixel(squareSizeLength - 1 - i, squareSizeLength - 1 - j, Color.clear);
            }
        }
        // Apply uploads the SetPixel changes. Without it the sprite would show the texture without
        // the cleared corners.
        newTexture.Apply();

        return newTexture;
    }
}
