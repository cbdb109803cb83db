/*
 * One seat at the game table. Fill shows a player's picture, name, level and tile count with
 * colour sprites, or clears the seat to black-and-white placeholders when the client is null.
 * SetTurnState tweens the layout width to widen the current player's seat and scale up its name
 * and star. It can shine as the seat becomes current. IsFull reports whether the tile container is
 * visible, which Fill sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSeatView : MonoBehaviour
{
    public ShineView Shine;
    public Image PlayerImage;
    public Text PlayerName;
    public Text PlayerLevel;
    public Image Background;
    public Image Star;

    public Sprite ColorBackground;
    public Sprite ColorStar;

    public Sprite BlackAndWhiteBackground;
    public Sprite BlackAndWhiteStar;

    public Image TilesContainer;
    public Text Tiles;

    private LTDescr _tween;
    private LayoutElement _layoutElement;
    private RectTransform _rectTransform;

    private bool _isLarge;

    internal bool IsFull
    {
        get
        {
            return TilesContainer.gameObject.activeSelf;
        }
    }

    void Update()
    {
            
    }

    public void Fill(GameClient client, int tileCount)
    {
        if (client == null)
        {
            FillWithEmptyPlayer();
        }
        else
        {
            PlayerImage.gameObject.SetActive(true);

            ImageURLLoader.LoadImage(client.PlayersImageURL, PlayerImage);

            PlayerName.text = client.PlayersName;
            PlayerLevel.text = client.PlayersLevel.ToString();

            Background.sprite = ColorBackground;
            Star.sprite = ColorStar;

            TilesContainer.gameObject.SetActive(true);
            Tiles.text = tileCount.ToString();
        }
    }

    void FillWithEmptyPlayer()
    {
        PlayerImage.gameObject.SetActive(false);

        PlayerName.text = string.Empty;
        PlayerLevel.text = string.Empty;

        Star.sprite = BlackAndWhiteStar;

        Background.sprite = BlackAndWhiteBackground;

        TilesContainer.gameObject.SetActive(false);

        SetTurnState(false);
    }

    internal void SetTurnState(bool isMyTurn, bool shine = false)
    {
        // Shines only on the change into the turn, not on repeated calls while the seat is already
        // large.
        if (isMyTurn && shine && isMyTurn != _isLarge)
        {
            Shine.DoShine();
        }
        _isLarge = isMyTurn;

        if(_layoutElement == null)
        {
            _layoutElement = GetComponent<LayoutElement>();
        }

        if (_tween != null && LeanTween.isTweening(_tween.uniqueId))
        {
            // Cancels every tween on this GameObject so the new tween starts from the current
            // width instead of competing with the old one.
            LeanTween.cancel(gameObject);
        }

        _tween = LeanTween.value(gameObject, (x) =>
        {
            _layoutElement.preferredWidth = x;
            // Scale is width divided by 600, so 600 gives 1 and 400 gives about 0.67.
            PlayerName.transform.localScale = new Vector3(x/600,x/600,x/600);
            Star.transform.localScale = new Vector3(x / 600, x / 600, x / 600);
        }, _layoutElement.preferredWidth, (isMyTurn ? 600:400), 0.4f);
    }
}
