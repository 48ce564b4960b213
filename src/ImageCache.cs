/*
 * Keeps one persistent instance that downloads pictures and keeps loaded textures in a list keyed
 * by URL or user id. Material requests look in the list first, download on a miss, assign the
 * texture and add it unless another request added the same key meanwhile. The SpriteRenderer
 * request always downloads a 128-pixel picture and builds a new sprite without using the list. The
 * static indl delays each new Material request by 0.2 s per pending one. User-id requests fall
 * back to fb_user_not_found_pic when the id is empty or the download fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


/*
 * Busket to improve memory and network usage
 * 
 **/
public class ImageCache : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances destroy themselves.
    /// </summary>
    public static ImageCache Instance;

    public Texture2D fb_user_not_found_pic;

    public class Img_item
    {
        public string id;
        public Texture2D tex;
    }

    List<Img_item> items;
    /// <summary>
    /// Starts at 2 in Awake and counts running Material requests; each request waits 0.2 s times
    /// the current value before adding itself, for example 0.4 s for the first and 0.6 s when it is
    /// 3.
    /// </summary>
    public static float indl;

    /// <summary>
    /// Without a connection nothing starts and the material keeps its texture.
    /// </summary>
    public void GetImageURL(string url, Material trg)
    {
        if (Util.IsInternetConnection())
        {
            StartCoroutine(GetImageCoURL(url, trg));
        }
    }

    public void GetImage(string userid, Material trg)
    {
        if (Util.IsInternetConnection())
        {
            StartCoroutine(GetImageCo(userid, trg));
        }
    }

    public void GetImage(string userid, SpriteRenderer sprRend)
    {
        if (Util.IsInternetConnection())
        {
            StartCoroutine(GetImageCo(userid, sprRend));
        }

    }

    IEnumerator GetImageCoURL(string link, Material trg)
    {
        if(indl > 0)
            yield return new WaitForSeconds(0.2f*indl);
        indl++;

        bool found = false;
        try
        {
        for (int i = 0; i < items.Count && found == false; i++)
        {
            // Broken entries are removed during the scan; a texture destroyed by Unity compares
            // equal to null and is dropped too, and i-- revisits the slot the next entry shifted
            // into.
            if (items[i] == null || items[i].id == null || items[i].tex == null)
            {
                items.RemoveAt(i);
                i--;
            }
            else if (items[i].id == link)
            {
                trg.mainTexture = items[i].tex;
                found = true;
            }
        }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.ToString());
        }

        if (!found)
        {
            WWW url = new WWW(link);
            // LoadImageIntoTexture replaces the size and pixels of this 64×64 texture with the
            // downloaded image.
            Texture2D pic = new Texture2D(64, 64);

            yield return url;
            
            try
            {
                url.LoadImageIntoTexture(pic);
                trg.mainTexture = pic;

                Img_item ni = new Img_item();
                ni.tex = pic;
                ni.id = link;
                // Another request for the same key may have finished while this one waited; its
                // cached texture then wins and this download is not added.
                found = false;
                for (int i = 0; i < items.Count && found == false; i++)
                {
                    if (items[i].id == link)
                    {
                        trg.mainTexture = items[i].tex;
                        found = true;
                    }
                }
                if (!found)
                    items.Add(ni);
            }
            catch (Exception)
            {
            }
            url.Dispose();
        }
        // Runs on both paths, including after a swallowed error, so the delay shrinks again.
        indl--;
    }

    public IEnumerator GetImageCo(string userid, Material trg)
    {
        if (indl > 0)
            yield return new WaitForSeconds(0.2f * indl);
        indl++;

        bool found = false;
        try
        {
            for (int i = 0; i < items.Count && found == false; i++)
            {
                if (items[i] == null || items[i].id == null || items[i].tex == null)
                {
                    items.RemoveAt(i);
                    i--;
                }
                else if (items[i].id == userid)
                {
                    trg.mainTexture = items[i].tex;
                    found = true;
                }
            }
        }
        catch (Exception)
        {
        }

        if (!found)
        {
            Texture2D pic = new Texture2D(64, 64);
            WWW url = null;
            // An empty id skips the request; it and a failed request cache the placeholder picture
            // under that id.
            if (!string.IsNullOrEmpty(userid))
            {
                // Picture address built from the id; the coroutine resumes when the download
                // finishes.
                url = new WWW("https://graph.facebook.com/" + userid + "/picture?type=square");
                yield return url;
            }
            
            try
            {
                // url.error is read only when a request was made, because for an empty id url
                // stays null.
                if (!string.IsNullOrEmpty(userid) && string.IsNullOrEmpty(url.error))
                {
                    url.LoadImageIntoTexture(pic);
                }
                else
                {
                    pic = this.fb_user_not_found_pic;
                }

                Img_item ni = new Img_item();
                ni.tex = pic;
                ni.id = userid;

                trg.mainTexture = ni.tex;

                found = false;
                for (int i = 0; i < items.Count && found == false; i++)
                {
                    if (items[i].id == userid)
                    {
                        trg.mainTexture = items[i].tex;
                        found = true;
                    }
                }
                if (!found)
                    items.Add(ni);
            }
            catch (Exception)
            {
            }
            if (url != null)
                url.Dispose();
        }
        indl--;
    }

    /// <summary>
    /// Unlike the Material overload, this waits a fixed 0.2 s, does no indl accounting and uses no
    /// cache.
    /// </summary>
    private IEnumerator GetImageCo(string userid, SpriteRenderer sprRend)
    {
        yield return new WaitForSeconds(0.2f);

        Texture2D pic = new Texture2D(128, 128);
        WWW url = null;
        if (!string.IsNullOrEmpty(userid))
        {
            url = new WWW("https://graph.facebook.com/" + userid + "/picture?width=128&height=128");
            yield return url;
        }
        
        try
        {
            if (!string.IsNullOrEmpty(userid) && string.IsNullOrEmpty(url.error))
            {
                url.LoadImageIntoTexture(pic);
            }
            else 
            {
                pic = this.fb_user_not_found_pic;
            }
            SetupTextureToSpriteRend(pic, sprRend);
        }
        catch (Exception)
        {
            // Any failure while loading also ends with the placeholder on the sprite.
            pic = this.fb_user_not_found_pic;
            SetupTextureToSpriteRend(pic, sprRend);
        }

        if (url != null)
            url.Dispose();
        url = null;
    }

    private void Awake()
    {
        // Every instance resets the counter to 2, including a duplicate about to be destroyed.
        indl = 2;
        if (Instance == null)
        {
            Instance = this;
            items = new List<Img_item>();
            // Kept across scene loads, so the list survives them.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void SetupTextureToSpriteRend(Texture2D user_pic, SpriteRenderer sprRend)
    {
        // The old sprite's rect supplies the origin and the picture's size replaces width and
        // height, so sprRend must already have a sprite; the new sprite pivots on its centre.
        Rect r = sprRend.sprite.rect;
        if (null != user_pic)
        {
            r.width = user_pic.width;
            r.height = user_pic.height;
        }
        else
        {
            user_pic = Instance.fb_user_not_found_pic;
            r.width = user_pic.width;
            r.height = user_pic.height;
        }
        sprRend.sprite = Sprite.Create(user_pic, r, new Vector2(0.5f, 0.5f));
    }
}
