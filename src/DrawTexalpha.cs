/*
 * Lets the player uncover one texture by rubbing over a UI image. Start builds a blank canvas
 * texture from nullTex and shows it as the image's sprite. LateUpdate turns pointer drags over a
 * "drawimage" collider into canvas pixel positions, and Draw copies the matching pixels of temptex
 * onto the canvas in the brush's shape. Every copied pixel with nonzero alpha is counted, and
 * GameSucceed compares that running count with a fixed threshold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class DrawTexalpha : MonoBehaviour
{

    private Vector2 ImageLeftDown = Vector2.zero;
    private Vector2 ImageRightUp = Vector2.zero;
    //两个坐标转换一下  
    CoordinateTransform coordinate = new CoordinateTransform();
    /// <summary>
    /// Last stamped canvas position of the current stroke; Vector2.zero means no stroke is active,
    /// so a stroke that starts exactly at pixel (0,0) is treated as none.
    /// </summary>
    private Vector2 firstPos = Vector2.zero;
    private Color32 color;
    private Texture2D drawcanvas;
    public Texture2D temptex;
    public Texture2D nullTex;
    private int brushsize = 30;
    /// <summary>
    /// Grows on every stamp, so a pixel stamped again is counted again; nothing here resets it.
    /// </summary>
    private int alphaPixelNum;
    BrushShape brush;
    List<Vector2> points;

    void Start()
    {
        Vector2 size = this.transform.GetComponent<RectTransform>().sizeDelta;
        brush = new brush_shape();
        points = brush.GetBrushShapePoints();
        drawcanvas = new Texture2D((int)size.x, (int)size.y, TextureFormat.RGBA32, false);
        // nullTex must have the same pixel count as the canvas for SetPixels32 to accept its
        // array.
        Color32[] pix = nullTex.GetPixels32();
        drawcanvas.SetPixels32(pix);
        drawcanvas.Apply();
        // Screen positions of the LD and RU child markers are read once here and used for every
        // later screen-to-pixel conversion.
        ImageLeftDown = Camera.main.WorldToScreenPoint(transform.Find("LD").transform.position);
        ImageRightUp = Camera.main.WorldToScreenPoint(transform.Find("RU").transform.position);
        transform.GetComponent<Image>().sprite = Sprite.Create(drawcanvas, new Rect(0, 0, drawcanvas.width, drawcanvas.height), new Vector2(0.5f, 0.5f));
    }
    void LateUpdate()
    {
        // Drawing runs only while exactly one touch is present.
        if (Input.touchCount == 1)
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
                if (hit.collider != null)
                {
                    if (hit.collider.gameObject.tag == "drawimage")
                    {
                        // The pointer is shifted 120 left and 50 up before mapping, so the stamp
                        // lands offset from the touch point.
                        firstPos = coordinate.TransformScreenToPixelPos(new Vector2(Input.mousePosition.x - 120, Input.mousePosition.y + 50), ImageLeftDown, ImageRightUp, new Vector2(drawcanvas.width, drawcanvas.height));
                    }
                    else
                    {
                        firstPos = Vector2.zero;
                    }
                }

            }
            if (Input.GetMouseButton(0))
            {

                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
                if (hit.collider != null)
                {
                    if (hit.collider.gameObject.tag == "drawimage")
                    {
                        Vector2 pos = coordinate.TransformScreenToPixelPos(new Vector2(Input.mousePosition.x - 120, Input.mousePosition.y + 50), ImageLeftDown, ImageRightUp, new Vector2(drawcanvas.width, drawcanvas.height));
                        // A move of more than 5 pixels fills the gap: for a distance of 20 the
                        // loop runs i = 0..6 and stamps at 0, 3, ... 18 pixels along the line,
                        // leaving firstPos 2 pixels short of pos.
                        if (Vector2.Distance(firstPos, pos) > 5 && firstPos != Vector2.zero)
                        {
                            // One stamp every 3 pixels from the stroke's last point toward pos.
                            Vector2 startPos = firstPos;
                            float distance = Vector2.Distance(startPos, pos);
                            for (int i = 0; i < distance / 3; i++)
                            {
                                firstPos = Vector2.Lerp(startPos, pos, i * 3 / distance);
                                Draw(firstPos, drawcanvas);
                            }
                            drawcanvas.Apply();
                        }
                        else
                        {
                            Draw(pos, drawcanvas);
                            firstPos = pos;
                            // Apply uploads the SetPixel changes; without it the sprite on screen
                            // would not change.
                            drawcanvas.Apply();
                        }

                    }
                }
            }
            if (Input.GetMouseButtonUp(0))
            {

                // Ends the stroke so the next press starts fresh instead of joining the old point.
                firstPos = Vector2.zero;
            }
        }
    }
    public void Draw(Vector2 brushPos, Texture2D pic)
    {
        for (int i = 0; i < points.Count; i++)
        {
            // Each shape point is offset by brushsize, so a point at (30, 30) lands on brushPos
            // itself; the pixel read from temptex and the pixel written share the same
            // coordinates.
            color = temptex.GetPixel((int)(brushPos.x + points[i].x - brushsize), (int)(brushPos.y + points[i].y - brushsize));
            if (color.a != 0)
            {
                alphaPixelNum++;
            }
            pic.SetPixel((int)(brushPos.x + points[i].x - brushsize), (int)(brushPos.y + points[i].y - brushsize), color);
        }

    }

    public int GetAlphaPixelNum()
    {
        return alphaPixelNum;
    }

    public bool GameSucceed()
    {
        // UI_cleancar reads this when the water tool is released.
        if (alphaPixelNum > 600000)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
