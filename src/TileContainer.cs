using UnityEngine;

namespace Assets._OriginalGame.Scripts.Game
{
    /// <summary>
    /// One pooled tile of GameView3D: its object, the card it shows and where it was last sent.
    /// Every move goes through RummiTweener (one id per tile), so MasterClient's AnyTweensRunning
    /// sees tiles still on their way.
    /// </summary>
    public class TileContainer
    {
        public enum PositionOffset
        {
            None,
            Left,
            Right
        }

        // Seconds.
        private const float MOVE_TIME = 0.3f;
        private const float DRAG_TIME = 0.05f;
        private const float DEAL_TIME = 0.5f;
        private const float HOVER_TIME = 0.15f;
        private const float SELECT_TIME = 0.1f;

        // World units. A drop target opening under the dragged tiles pushes its neighbours this far
        // aside.
        public static float HoverDistance = 0.3f;
        public static Color SelectedColor = new Color(1f, 0.85f, 0.4f, 1f);

        private static int _nextTweenID;

        private int _tweenID;
        private Transform _transform;
        private Material _material;
        private Color _normalColor;
        private Quaternion _faceUpRotation;
        private Quaternion _faceDownRotation;

        private Vector3 _targetPosition;
        private bool _faceUp;
        private PositionOffset _hover = PositionOffset.None;

        public TileContainer()
        {
            _tweenID = _nextTweenID++;
        }

        public GameObject TileObject { get; set; }

        /// <summary>
        /// The card last given, kept as the same object (the drag writes its MoveType).
        /// </summary>
        public Card CardData { get; private set; }

        /// <summary>
        /// Set when UpdateCardData brings a change; GameView3D clears it after each arrange.
        /// </summary>
        public bool UpdateNeeded { get; set; }

        public Card.CardLocation CurrentLocation { get; private set; }
        public string CurrentOwnerPlayerID { get; private set; }
        public int CurrentPositionX { get; private set; }
        public int CurrentPositionY { get; private set; }

        /// <summary>
        /// Where the tile was last sent, without any hover offset.
        /// </summary>
        public Vector3 TargetPosition
        {
            get { return _targetPosition; }
        }

        /// <summary>
        /// Runs once TileObject is set: the prefab's rotation is taken as face up, and face down is
        /// that turned half round the vertical axis.
        /// </summary>
        public void Init()
        {
            _transform = TileObject.transform;
            _material = TileObject.GetComponent<MeshRenderer>().material;
            _normalColor = _material.color;
            _faceUpRotation = _transform.rotation;
            _faceDownRotation = _faceUpRotation * Quaternion.Euler(0f, 180f, 0f);
            _targetPosition = _transform.position;
            _faceUp = true;
        }

        public void UpdateCardData(Card card)
        {
            if (CardData != card || CurrentLocation != card.Location || CurrentOwnerPlayerID != card.OwnerPlayerID ||
                CurrentPositionX != card.PositionX || CurrentPositionY != card.PositionY)
            {
                UpdateNeeded = true;
            }

            CardData = card;
            CurrentLocation = card.Location;
            CurrentOwnerPlayerID = card.OwnerPlayerID;
            CurrentPositionX = card.PositionX;
            CurrentPositionY = card.PositionY;
        }

        /// <summary>
        /// Sends the tile to a place, face up or down. Sending it where it already goes does nothing,
        /// so a tween on its way is not cut.
        /// </summary>
        public void SetPosition(Vector3 position, bool faceUp, bool skipAnimation)
        {
            bool moved = IsOtherPosition(position);
            bool turned = faceUp != _faceUp;

            _targetPosition = position;
            _faceUp = faceUp;

            if (skipAnimation)
            {
                RummiTweener.KillTweens(_tweenID);
                _transform.position = HoveredPosition();
                _transform.rotation = faceUp ? _faceUpRotation : _faceDownRotation;
                return;
            }

            if (!moved && !turned)
            {
                return;
            }

            // Earlier tweens are finished first, so the new ones start from where those would end.
            RummiTweener.KillTweens(_tweenID);

            float duration = (CardData != null && CardData.MoveType == Card.MovmentType.Drag) ? DRAG_TIME : MOVE_TIME;
            RummiTweener.AddTween(_tweenID, _transform, HoveredPosition(), duration);

            if (turned)
            {
                RummiTweener.AddTween(_tweenID, _transform, faceUp ? _faceUpRotation : _faceDownRotation, duration);
            }
        }

        /// <summary>
        /// After the delay the tile flies through the path point to the target, turning face up on
        /// the second half if asked. Without new card data it only moves (if its target changed), so
        /// a tile still marked as dealt is not dealt again on later arranges.
        /// </summary>
        public void DealCard(Vector3 target, Vector3 path, bool faceUp, float delay)
        {
            if (!UpdateNeeded)
            {
                SetPosition(target, faceUp, false);
                return;
            }

            RummiTweener.KillTweens(_tweenID);

            _targetPosition = target;

            float half = DEAL_TIME / 2f;
            RummiTweener.AddTween(_tweenID, _transform, path, half, delay);
            RummiTweener.AddTween(_tweenID, _transform, HoveredPosition(), half, delay + half);

            if (faceUp != _faceUp)
            {
                RummiTweener.AddTween(_tweenID, _transform, faceUp ? _faceUpRotation : _faceDownRotation, half, delay + half);
            }

            _faceUp = faceUp;
        }

        /// <summary>
        /// A selected tile is tinted with SelectedColor.
        /// </summary>
        public void SetSelected(bool selected)
        {
            RummiTweener.AddTween(_tweenID, _material, selected ? SelectedColor : _normalColor, SELECT_TIME);
        }

        /// <summary>
        /// Moves the tile HoverDistance left or right of its target, or back onto it.
        /// </summary>
        public void SetHover(PositionOffset offset)
        {
            if (offset == _hover)
            {
                return;
            }

            _hover = offset;

            RummiTweener.KillTweens(_tweenID);
            RummiTweener.AddTween(_tweenID, _transform, HoveredPosition(), HOVER_TIME);
        }

        private Vector3 HoveredPosition()
        {
            Vector3 position = _targetPosition;

            switch (_hover)
            {
                case PositionOffset.Left:
                    position.x -= HoverDistance;
                    break;
                case PositionOffset.Right:
                    position.x += HoverDistance;
                    break;
            }

            return position;
        }

        private bool IsOtherPosition(Vector3 position)
        {
            return (position - _targetPosition).magnitude > 0.0001f;
        }
    }
}
