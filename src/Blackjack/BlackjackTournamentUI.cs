/*
 * Drives the tournament table's visuals from events raised by the referenced BlackjackTournament.
 * Start wires the player's buttons to the game's actions and subscribes handlers to its events,
 * and OnDestroy removes them. Deal events spawn card objects into per-seat containers, laid out by
 * their index in the hand. Round, turn, result, elimination and stake events recolor seat
 * highlights, spawn timed feedback prefabs and set status text. Every state change runs RefreshUI,
 * which rereads game state to toggle controls, labels, scores and chip stacks. NPC seats map to
 * inspector slots by their position in the game's NPC list, and spawned cards and feedback are
 * kept in lists so later events can reveal, animate or clear them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace Blackjack
{
    /// <summary>
    /// UI for tournament mode. Manages player + NPC card displays, chip stacks, and turn indicators.
    /// All UI is inspector-driven — populate fields in the Inspector and spawn cards via prefab.
    /// </summary>
    public class BlackjackTournamentUI : MonoBehaviour
    {
        // ---------------------------------------------------------------
        // Inspector: Game Reference
        // ---------------------------------------------------------------
        [Header("Game Reference")]
        [SerializeField] private BlackjackTournament _game;

        // ---------------------------------------------------------------
        // Inspector: Card Settings
        // ---------------------------------------------------------------
        [Header("Card Sprites")]
        [SerializeField] private CardSpriteSet _cardSprites;
        /// <summary>
        /// When left empty, SpawnCard builds a bare card object in code instead of instantiating
        /// this prefab.
        /// </summary>
        [SerializeField] private GameObject _cardPrefab;
        /// <summary>
        /// Its world position is converted into each card container's local space, so a dealt card
        /// animates in from the deck.
        /// </summary>
        [SerializeField] private Transform _deckPosition; // Origin for deal animation
        /// <summary>
        /// Size and spacing are applied to every spawned card and override whatever size the prefab
        /// carries.
        /// </summary>
        [Header("Card Settings")]
        [SerializeField] private Vector2 _cardSize = new Vector2(70f, 100f);
        /// <summary>
        /// Horizontal offset between cards in one hand; with 25, the third card (index 2) sits at x
        /// = 50 inside its container.
        /// </summary>
        [SerializeField] private float _cardSpacing = 25f;

        // ---------------------------------------------------------------
        // Inspector: Dealer Area
        // ---------------------------------------------------------------
        [Header("Dealer Area")]
        [SerializeField] private Transform _dealerCardContainer;
        /// <summary>
        /// Shows "?" while the hole card is hidden and the dealer's total once the dealer's turn
        /// begins (see UpdateDealerDisplay).
        /// </summary>
        [SerializeField] private TMP_Text _dealerScoreText;

        // ---------------------------------------------------------------
        // Inspector: Player Area
        // ---------------------------------------------------------------
        [Header("Player Area")]
        [SerializeField] private Transform _playerCardContainer;
        /// <summary>
        /// Gets the player's name with an "(OUT)" suffix once the player is eliminated.
        /// </summary>
        [SerializeField] private TMP_Text _playerNameText;
        /// <summary>
        /// Shows one total, or both split totals with the active hand in brackets.
        /// </summary>
        [SerializeField] private TMP_Text _playerScoreText;
        /// <summary>
        /// Shows chips plus the stake still on the table (see PlayerDisplayChips).
        /// </summary>
        [SerializeField] private ChipStack _playerChipStack;
        /// <summary>
        /// Tinted by turn, result and elimination events and cleared at round start.
        /// </summary>
        [SerializeField] private Image _playerHighlight;

        // ---------------------------------------------------------------
        // Inspector: NPC Slots
        // ---------------------------------------------------------------
        [Header("NPC Slots")]
        [SerializeField] private List<ParticipantSlot> _npcSlots = new List<ParticipantSlot>();

        /// <summary>
        /// One NPC seat's widgets. The slot at index i shows the NPC at index i in the game's NPC
        /// list, so their order must match.
        /// </summary>
        [System.Serializable]
        public class ParticipantSlot
        {
            /// <summary>
            /// Parent for this seat's card objects; when it is null, cards dealt to this NPC are
            /// not shown.
            /// </summary>
            public Transform CardContainer;
            /// <summary>
            /// Blanked when the slot has no matching NPC.
            /// </summary>
            public TMP_Text NameText;
            /// <summary>
            /// Shows the hand value, or nothing when the hand is empty.
            /// </summary>
            public TMP_Text ScoreText;
            /// <summary>
            /// Set to chips plus current round bet, or zero when the NPC is eliminated.
            /// </summary>
            public ChipStack ChipStack;
            /// <summary>
            /// Tinted like the player's highlight, using the same colors.
            /// </summary>
            public Image Highlight;
            /// <summary>
            /// Its alpha is 0.5 for an eliminated NPC and 1 otherwise.
            /// </summary>
            public CanvasGroup Group;
            /// <summary>
            /// Assigned on every participant refresh from the NPC at the same index.
            /// </summary>
            [HideInInspector] public Participant Participant;
        }

        // ---------------------------------------------------------------
        // Inspector: Controls (Buttons)
        // ---------------------------------------------------------------
        [Header("Controls")]
        [SerializeField] private Button _startButton;
        /// <summary>
        /// Hit, stand and start buttons are used without null checks, so they must be assigned.
        /// Double, split and surrender are optional.
        /// </summary>
        [SerializeField] private Button _hitButton;
        [SerializeField] private Button _standButton;
        [SerializeField] private Button _doubleButton;
        [SerializeField] private Button _splitButton;
        [SerializeField] private Button _surrenderButton;
        /// <summary>
        /// Dimmed to half alpha whenever it is not the player's turn.
        /// </summary>
        [SerializeField] private CanvasGroup _controlsGroup;

        // ---------------------------------------------------------------
        // Inspector: Info Display
        // ---------------------------------------------------------------
        [Header("Info Display")]
        [SerializeField] private TMP_Text _roundText;
        /// <summary>
        /// Reads the game's current bet on every refresh.
        /// </summary>
        [SerializeField] private TMP_Text _betText;
        /// <summary>
        /// Shared by turn, elimination, stake and game-over messages, so each message overwrites
        /// the previous one.
        /// </summary>
        [SerializeField] private TMP_Text _statusText;

        // ---------------------------------------------------------------
        // Inspector: Pot Area (for win animation)
        // ---------------------------------------------------------------
        [Header("Pot Area")]
        [SerializeField] private Transform _potPosition;
        /// <summary>
        /// This pot stack is never updated here; wins animate chips from _potPosition into the
        /// winner's stack.
        /// </summary>
        [SerializeField] private ChipStack _potChipStack;

        // ---------------------------------------------------------------
        // Inspector: Feedback Prefabs
        // ---------------------------------------------------------------
        [Header("Feedback Prefabs")]
        [Tooltip("Spawned when a participant busts (over 21)")]
        [SerializeField] private GameObject _bustPrefab;
        /// <summary>
        /// For a blackjack this prefab is also used when _blackjackPrefab is empty.
        /// </summary>
        [Tooltip("Spawned when a participant wins the round")]
        [SerializeField] private GameObject _winPrefab;
        /// <summary>
        /// Optional; when it is unset, a blackjack spawns the win prefab instead.
        /// </summary>
        [Tooltip("Spawned when a participant gets blackjack")]
        [SerializeField] private GameObject _blackjackPrefab;
        /// <summary>
        /// Spawned by OnEliminated, separately from round results.
        /// </summary>
        [Tooltip("Spawned when a participant is eliminated (can't afford bet)")]
        [SerializeField] private GameObject _eliminatedPrefab;
        /// <summary>
        /// Spawned for a plain loss; a bust uses _bustPrefab instead.
        /// </summary>
        [Tooltip("Spawned when a participant loses to dealer")]
        [SerializeField] private GameObject _losePrefab;
        /// <summary>
        /// Spawned for a Push outcome, which also gets a yellow highlight tint set inline in
        /// OnRoundResult.
        /// </summary>
        [Tooltip("Spawned when push (tie with dealer)")]
        [SerializeField] private GameObject _pushPrefab;
        /// <summary>
        /// Spawned for a Surrendered outcome, which also gets a gray highlight tint set inline.
        /// </summary>
        [Tooltip("Spawned when a participant surrenders")]
        [SerializeField] private GameObject _surrenderedPrefab;

        // ---------------------------------------------------------------
        // Inspector: Colors
        // ---------------------------------------------------------------
        [Header("Colors")]
        [SerializeField] private Color _activeHighlight = new Color(1f, 0.9f, 0.4f, 0.3f);
        /// <summary>
        /// Used for both Win and Blackjack outcomes.
        /// </summary>
        [SerializeField] private Color _winHighlight = new Color(0.3f, 1f, 0.3f, 0.4f);
        /// <summary>
        /// Used for both Lose and Bust outcomes.
        /// </summary>
        [SerializeField] private Color _loseHighlight = new Color(1f, 0.3f, 0.3f, 0.4f);
        /// <summary>
        /// Applied to the highlight of an eliminated seat, while its CanvasGroup is dimmed
        /// separately.
        /// </summary>
        [SerializeField] private Color _eliminatedColor = new Color(0.4f, 0.4f, 0.4f, 0.6f);

        // ---------------------------------------------------------------
        // Inspector: Feedback Settings
        // ---------------------------------------------------------------
        [Tooltip("How long feedback prefabs stay before being destroyed (0 = don't auto-destroy)")]
        [SerializeField] private float _feedbackLifetime = 2f;
        /// <summary>
        /// With 0, feedback objects stay until ClearFeedback runs at round start, on restart or on
        /// destroy.
        /// </summary>
        [Tooltip("Offset from card container where feedback spawns")]
        [SerializeField] private Vector2 _feedbackOffset = new Vector2(0f, 50f);

        // ---------------------------------------------------------------
        // Runtime tracking
        // ---------------------------------------------------------------
        private List<CardVisual> _allCards = new List<CardVisual>();
        /// <summary>
        /// Cards per participant in deal order; its count gives the next card's slot index, and
        /// OnRoundResult reads it for win animations.
        /// </summary>
        private Dictionary<Participant, List<CardVisual>> _participantCards = new Dictionary<Participant, List<CardVisual>>();
        /// <summary>
        /// Dealer cards in deal order, needed for positioning and for flipping them all on reveal.
        /// </summary>
        private List<CardVisual> _dealerCards = new List<CardVisual>();
        /// <summary>
        /// Feedback objects that may already be destroyed by their lifetime timer, so ClearFeedback
        /// checks each one for null.
        /// </summary>
        private List<GameObject> _activeFeedback = new List<GameObject>();

        // ===============================================================
        // Unity Lifecycle
        // ===============================================================

        private void Start()
        {
            // Hit, stand and the optional actions call straight into the game; the UI decides
            // nothing about legality beyond showing or hiding buttons.
            _startButton.onClick.AddListener(OnStartClicked);
            _hitButton.onClick.AddListener(() => _game.PlayerHit());
            _standButton.onClick.AddListener(() => _game.PlayerStand());

            if (_doubleButton != null)
                _doubleButton.onClick.AddListener(() => _game.PlayerDouble());
            if (_splitButton != null)
                _splitButton.onClick.AddListener(() => _game.PlayerSplit());
            if (_surrenderButton != null)
                _surrenderButton.onClick.AddListener(() => _game.PlayerSurrender());

            // RefreshUI rereads all game state, so any change the game announces is reflected in
            // controls, labels and chip stacks.
            _game.OnStateChanged += RefreshUI;
            _game.OnCardDealt += OnCardDealt;
            _game.OnDealerCardDealt += OnDealerCardDealt;
            _game.OnDealerReveal += OnDealerReveal;
            _game.OnParticipantEliminated += OnEliminated;
            _game.OnParticipantTurnStart += OnTurnStart;
            _game.OnParticipantRoundResult += OnRoundResult;
            _game.OnBetIncreased += OnBetIncreased;
            _game.OnGameOver += OnGameOver;
            _game.OnRoundStart += OnRoundStart;
            _game.OnRoundEnd += OnRoundEnd;

            // Runs after the subscriptions, so every button starts hidden until the first
            // RefreshUI shows those the state allows.
            SetupInitialState();
        }

        /// <summary>
        /// Unsubscribes so the game does not call handlers on this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            // Skipped when the game object is already gone, which can happen when both are
            // destroyed together.
            if (_game != null)
            {
                _game.OnStateChanged -= RefreshUI;
                _game.OnCardDealt -= OnCardDealt;
                _game.OnDealerCardDealt -= OnDealerCardDealt;
                _game.OnDealerReveal -= OnDealerReveal;
                _game.OnParticipantEliminated -= OnEliminated;
                _game.OnParticipantTurnStart -= OnTurnStart;
                _game.OnParticipantRoundResult -= OnRoundResult;
                _game.OnBetIncreased -= OnBetIncreased;
                _game.OnGameOver -= OnGameOver;
                _game.OnRoundStart -= OnRoundStart;
                _game.OnRoundEnd -= OnRoundEnd;
            }

            // Feedback was instantiated without a parent when no container applied, so it would
            // outlive this component unless destroyed here.
            ClearFeedback();
        }

        // ===============================================================
        // Setup
        // ===============================================================

        private void SetupInitialState()
        {
            // All action buttons start hidden; RefreshUI later shows them only during the player's
            // turn.
            _hitButton.gameObject.SetActive(false);
            _standButton.gameObject.SetActive(false);
            if (_doubleButton != null) _doubleButton.gameObject.SetActive(false);
            if (_splitButton != null) _splitButton.gameObject.SetActive(false);
            if (_surrenderButton != null) _surrenderButton.gameObject.SetActive(false);
            // The start button also starts hidden, and RefreshUI shows it only in the GameOver
            // state.
            _startButton.gameObject.SetActive(false);

            // Color.clear leaves the highlight images fully transparent.
            if (_playerHighlight != null) _playerHighlight.color = Color.clear;

            foreach (var slot in _npcSlots)
            {
                if (slot.Highlight != null) slot.Highlight.color = Color.clear;
                // Restores full opacity in case an earlier session dimmed eliminated seats.
                if (slot.Group != null) slot.Group.alpha = 1f;
            }

            // Status text is optional, so it is checked before being cleared.
            if (_statusText != null)
                _statusText.text = "";
        }

        /// <summary>
        /// Clears the table before StartTournament, so events raised by the new tournament draw
        /// onto an empty board.
        /// </summary>
        private void OnStartClicked()
        {
            // Destroys cards at once rather than animating a discard, since the previous
            // tournament's table is being reset.
            ClearAllCards();
            ClearFeedback();
            ResetAllVisualStates();
            _game.StartTournament();
        }

        /// <summary>
        /// Same reset that SetupInitialState and OnRoundStart do for highlights and seat opacity.
        /// </summary>
        private void ResetAllVisualStates()
        {
            if (_playerHighlight != null) _playerHighlight.color = Color.clear;

            foreach (var slot in _npcSlots)
            {
                if (slot.Highlight != null) slot.Highlight.color = Color.clear;
                if (slot.Group != null) slot.Group.alpha = 1f;
            }
        }

        // ===============================================================
        // Card Dealing
        // ===============================================================

        private void OnCardDealt(Participant participant, Card card)
        {
            // A participant without a container (for example an NPC beyond the slot count) gets no
            // card object, and the card is not tracked.
            Transform container = GetCardContainer(participant);
            if (container == null) return;

            // The list is created on the first card a participant gets in a round, because the
            // dictionary is emptied whenever cards are cleared.
            if (!_participantCards.ContainsKey(participant))
                _participantCards[participant] = new List<CardVisual>();

            // The count is read before adding, so the first card lands at index 0, x = 0, and the
            // next at one spacing step.
            int index = _participantCards[participant].Count;
            var cardVisual = SpawnCard(card, container, index);
            _participantCards[participant].Add(cardVisual);

            // Animate deal from deck position
            if (_deckPosition != null)
            {
                // Converting to container-local space lets the card start its animation at the
                // deck's on-screen spot while staying parented to the hand.
                Vector2 deckLocalPos = container.InverseTransformPoint(_deckPosition.position);
                cardVisual.AnimateDealFrom(deckLocalPos);
            }
        }

        /// <summary>
        /// Works like OnCardDealt but uses the single dealer container and list.
        /// </summary>
        private void OnDealerCardDealt(Card card)
        {
            if (_dealerCardContainer == null) return;

            // Index taken before adding, as for participant cards.
            int index = _dealerCards.Count;
            var cardVisual = SpawnCard(card, _dealerCardContainer, index);
            _dealerCards.Add(cardVisual);

            // Animate deal from deck position
            if (_deckPosition != null)
            {
                Vector2 deckLocalPos = _dealerCardContainer.InverseTransformPoint(_deckPosition.position);
                cardVisual.AnimateDealFrom(deckLocalPos);
            }
        }

        /// <summary>
        /// Creates the card object, sizes it, places it at indexInHand times the spacing, and
        /// registers it in _allCards, which the clear methods depend on.
        /// </summary>
        private CardVisual SpawnCard(Card card, Transform parent, int indexInHand)
        {
            // Comes either from the prefab or from the procedural fallback.
            GameObject obj;
            // Instantiating with a parent keeps the prefab's local layout under the container.
            if (_cardPrefab != null)
            {
                obj = Instantiate(_cardPrefab, parent);
            }
            else
            {
                // The fallback sets up a RectTransform, which the next lines rely on.
                obj = CreateProceduralCard(parent);
            }

            // Assumes the prefab has a RectTransform at its root; the size and offset below are
            // written to it.
            var rt = obj.GetComponent<RectTransform>();
            rt.sizeDelta = _cardSize;
            // Cards sit on one row with y = 0, so every card in a hand shares the container's
            // baseline.
            rt.anchoredPosition = new Vector2(indexInHand * _cardSpacing, 0f);

            // Adds CardVisual when the prefab lacks it, so every spawned card can be set up,
            // revealed and animated the same way.
            var visual = obj.GetComponent<CardVisual>();
            if (visual == null)
                visual = obj.AddComponent<CardVisual>();

            // The card data and sprite set are handed over here; which face is shown is left to
            // CardVisual.
            visual.Setup(card, _cardSprites);
            // Registered in _allCards so both clear methods reach it.
            _allCards.Add(visual);
            return visual;
        }

        /// <summary>
        /// Fallback for creating cards without a prefab. Should not be used in production.
        /// </summary>
        private GameObject CreateProceduralCard(Transform parent)
        {
            // Parenting with worldPositionStays false keeps the new object at the container's
            // local origin until SpawnCard positions it.
            var obj = new GameObject("Card");
            obj.transform.SetParent(parent, false);
            // The RectTransform must be added here because SpawnCard reads it right after.
            obj.AddComponent<RectTransform>();
            obj.AddComponent<Image>();
            // Added alongside the image, for use by the card's own visual component.
            obj.AddComponent<CanvasGroup>();
            // Minimal setup — prefab should contain proper hierarchy
            var outline = obj.AddComponent<Outline>();
            // Half-opaque black outline offset 2 units right and 2 down, to set the card off from
            // the table.
            outline.effectColor = new Color(0, 0, 0, 0.5f);
            outline.effectDistance = new Vector2(2, -2);
            // CardVisual is added later by SpawnCard, not here.
            return obj;
        }

        /// <summary>
        /// Calls Reveal on every dealer card, not just the hidden one; what Reveal does to a card
        /// already face up is up to CardVisual.
        /// </summary>
        private void OnDealerReveal()
        {
            foreach (var card in _dealerCards)
            {
                // Skips entries whose objects have been destroyed.
                if (card != null) card.Reveal();
            }
        }

        // ===============================================================
        // Card Clearing
        // ===============================================================

        private Transform GetCardContainer(Participant p)
        {
            // The player is matched first, so the player never goes through the NPC index lookup.
            if (p == _game.Player) return _playerCardContainer;

            // An NPC's slot is its index in the game's NPC list; an index of -1 or one past the
            // last slot yields null.
            int idx = _game.NPCs.IndexOf(p);
            if (idx >= 0 && idx < _npcSlots.Count)
                return _npcSlots[idx].CardContainer;

            return null;
        }

        /// <summary>
        /// Destroys every card at once and empties all three tracking collections; used when a
        /// tournament restarts.
        /// </summary>
        private void ClearAllCards()
        {
            foreach (var card in _allCards)
            {
                // Destroyed entries compare equal to null and are skipped.
                if (card != null) Destroy(card.gameObject);
            }
            // All three collections must be emptied together, or later indexes and the win
            // animation would read stale cards.
            _allCards.Clear();
            _participantCards.Clear();
            _dealerCards.Clear();
        }

        /// <summary>
        /// Used at round start: each card gets a discard animation toward a random direction
        /// instead of an immediate Destroy, and tracking is dropped at once so the next round's
        /// cards index from zero.
        /// </summary>
        private void ClearParticipantCards()
        {
            foreach (var card in _allCards)
            {
                if (card != null)
                {
                    // Animate discard in a random direction
                    Vector2 discardDir = Random.insideUnitCircle.normalized;
                    // After this call the card is no longer tracked here, so removing its object
                    // is left to the card itself.
                    card.AnimateDiscard(discardDir);
                }
            }
            // Emptied even while discards are still animating, so new deals never count the old
            // cards.
            _allCards.Clear();
            _participantCards.Clear();
            _dealerCards.Clear();
        }

        // ===============================================================
        // Feedback Prefabs
        // ===============================================================

        private void SpawnFeedback(GameObject prefab, Participant p)
        {
            // Every outcome prefab is optional; an empty one means no feedback for that event.
            if (prefab == null) return;

            // With no container the feedback spawns at this component's position plus the offset.
            Transform container = GetCardContainer(p);
            Vector3 worldPos = container != null ? container.position : transform.position;
            // The offset is first added in world units, for the case where the object is not
            // reparented below.
            worldPos += new Vector3(_feedbackOffset.x, _feedbackOffset.y, 0);

            // Instantiated without a parent, then reparented below when both a container and a
            // RectTransform exist.
            var feedback = Instantiate(prefab, worldPos, Quaternion.identity);
            // Tracked so ClearFeedback can destroy objects the lifetime timer has not yet removed.
            _activeFeedback.Add(feedback);

            // Parent to card container for proper sorting
            var rt = feedback.GetComponent<RectTransform>();
            // UI feedback with a container is reparented, and the offset is reapplied as an
            // anchored position relative to the container rather than in world space.
            if (rt != null && container != null)
            {
                // worldPositionStays false discards the world position set on instantiate, which
                // is why the anchored position is set next.
                feedback.transform.SetParent(container, false);
                // Example: with offset (0, 50) the feedback sits 50 units above the container's
                // anchor.
                rt.anchoredPosition = _feedbackOffset;
            }

            // Auto-destroy after lifetime
            if (_feedbackLifetime > 0f)
            {
                // Timed destroy; the list entry then becomes null and is skipped in ClearFeedback.
                Destroy(feedback, _feedbackLifetime);
            }
        }

        /// <summary>
        /// Spawns feedback at a given world position instead of a seat, always unparented.
        /// </summary>
        private void SpawnFeedbackAtPosition(GameObject prefab, Vector3 worldPosition)
        {
            // An empty prefab spawns nothing, as in SpawnFeedback.
            if (prefab == null) return;

            // Here the offset is added only in world units, since the object is never reparented.
            worldPosition += new Vector3(_feedbackOffset.x, _feedbackOffset.y, 0);
            var feedback = Instantiate(prefab, worldPosition, Quaternion.identity);
            // Tracked so ClearFeedback can destroy it before its timer.
            _activeFeedback.Add(feedback);

            // Lifetime 0 leaves the object in place until ClearFeedback.
            if (_feedbackLifetime > 0f)
            {
                Destroy(feedback, _feedbackLifetime);
            }
        }

        /// <summary>
        /// Destroys any feedback still alive and empties the list.
        /// </summary>
        private void ClearFeedback()
        {
            foreach (var feedback in _activeFeedback)
            {
                // Objects already removed by their timer compare equal to null and are skipped.
                if (feedback != null) Destroy(feedback);
            }
            // Cleared after the loop, so the foreach never sees a list that is changing.
            _activeFeedback.Clear();
        }

        // ===============================================================
        // Game Event Handlers
        // ===============================================================

        private void OnRoundStart()
        {
            // Last round's cards are animated away rather than destroyed at once.
            ClearParticipantCards();
            // Leftover result and elimination feedback is removed before the new round.
            ClearFeedback();

            // Clears result tints from the previous round.
            if (_playerHighlight != null) _playerHighlight.color = Color.clear;
            foreach (var slot in _npcSlots)
            {
                if (slot.Highlight != null) slot.Highlight.color = Color.clear;
                // Resets every seat to full opacity; UpdateParticipantDisplays dims eliminated
                // NPCs again on the next refresh.
                if (slot.Group != null) slot.Group.alpha = 1f;
            }
        }

        /// <summary>
        /// Brings the chip stacks up to date once the round's payouts are settled.
        /// </summary>
        private void OnRoundEnd()
        {
            // Only chip stacks are updated here; other labels wait for the next RefreshUI.
            UpdateChipDisplays();
        }

        /// <summary>
        /// Moves the single active highlight to whoever's turn it is and names them in the status
        /// text.
        /// </summary>
        private void OnTurnStart(Participant p)
        {
            // Clear all highlights
            if (_playerHighlight != null) _playerHighlight.color = Color.clear;
            // Every NPC highlight is cleared first so at most one seat shows as active.
            foreach (var slot in _npcSlots)
            {
                if (slot.Highlight != null) slot.Highlight.color = Color.clear;
            }

            // Highlight active participant
            if (p == _game.Player)
            {
                // Only the color changes; the player's seat opacity is never altered.
                if (_playerHighlight != null) _playerHighlight.color = _activeHighlight;
            }
            else
            {
                // An NPC without a slot keeps no highlight, but its name still appears in the
                // status text.
                int idx = _game.NPCs.IndexOf(p);
                if (idx >= 0 && idx < _npcSlots.Count && _npcSlots[idx].Highlight != null)
                    _npcSlots[idx].Highlight.color = _activeHighlight;
            }

            // Overwrites any earlier status message such as a stake increase.
            if (_statusText != null)
                _statusText.text = $"{p.Name}'s turn";
        }

        /// <summary>
        /// Tints the seat by outcome, spawns the matching feedback prefab and, on a win or
        /// blackjack, animates chips from the pot and the winner's cards.
        /// </summary>
        private void OnRoundResult(Participant p, RoundOutcome outcome)
        {
            // Push and surrender tints are inline rather than inspector fields; outcomes not
            // listed clear the highlight.
            Color resultColor = outcome switch
            {
                RoundOutcome.Win or RoundOutcome.Blackjack => _winHighlight,
                RoundOutcome.Lose or RoundOutcome.Bust => _loseHighlight,
                RoundOutcome.Push => new Color(1f, 0.85f, 0f, 0.3f),
                RoundOutcome.Surrendered => new Color(0.6f, 0.6f, 0.6f, 0.3f),
                _ => Color.clear
            };

            // Spawn corresponding prefab
            GameObject prefab = outcome switch
            {
                RoundOutcome.Blackjack => _blackjackPrefab != null ? _blackjackPrefab : _winPrefab,
                RoundOutcome.Win => _winPrefab,
                RoundOutcome.Bust => _bustPrefab,
                RoundOutcome.Lose => _losePrefab,
                RoundOutcome.Push => _pushPrefab,
                RoundOutcome.Surrendered => _surrenderedPrefab,
                _ => null
            };
            // Prefabs are optional, so an outcome with no prefab just tints the seat.
            if (prefab != null)
                SpawnFeedback(prefab, p);

            // Update highlights
            if (p == _game.Player)
            {
                // The player's seat gets the outcome tint.
                if (_playerHighlight != null) _playerHighlight.color = resultColor;

                // Only wins and blackjacks animate chips into the player's stack.
                if (outcome == RoundOutcome.Win || outcome == RoundOutcome.Blackjack)
                {
                    // Chip count is the pot divided by the bet, at least 2: pot 300 with bet 50
                    // gives 6, and pot 40 with bet 50 still gives 2. The inner Max keeps a zero
                    // bet from dividing by zero.
                    if (_potPosition != null && _playerChipStack != null)
                        _playerChipStack.AnimateChipsFrom(_potPosition.position,
                            Mathf.Max(2, _game.PotSize / Mathf.Max(1, _game.CurrentBet)));
                }
            }
            else
            {
                // An NPC outside the slot range still gets its feedback, since SpawnFeedback falls
                // back to this component's position.
                int idx = _game.NPCs.IndexOf(p);
                if (idx >= 0 && idx < _npcSlots.Count)
                {
                    // Slot at the NPC's index in the game's list.
                    var slot = _npcSlots[idx];
                    // Same tint as the player would get for this outcome.
                    if (slot.Highlight != null) slot.Highlight.color = resultColor;

                    // NPC wins use the same chip animation as the player's.
                    if (outcome == RoundOutcome.Win || outcome == RoundOutcome.Blackjack)
                    {
                        // The chip count uses the same pot-over-bet rule, at least 2.
                        if (_potPosition != null && slot.ChipStack != null)
                            slot.ChipStack.AnimateChipsFrom(_potPosition.position,
                                Mathf.Max(2, _game.PotSize / Mathf.Max(1, _game.CurrentBet)));
                    }
                }
            }

            // Animate card wins
            if (outcome == RoundOutcome.Win || outcome == RoundOutcome.Blackjack)
            {
                // Only cards dealt this round are found here; if none were drawn for this
                // participant, nothing animates.
                if (_participantCards.TryGetValue(p, out var cards))
                {
                    foreach (var card in cards)
                        card.AnimateWin();
                }
            }
        }

        /// <summary>
        /// Marks a seat as out: feedback prefab, gray highlight, dimmed NPC seat and a red status
        /// message.
        /// </summary>
        private void OnEliminated(Participant p)
        {
            // Spawn eliminated prefab
            if (_eliminatedPrefab != null)
                SpawnFeedback(_eliminatedPrefab, p);

            // The player's seat is only recolored; unlike NPC seats it is not dimmed.
            if (p == _game.Player)
            {
                if (_playerHighlight != null) _playerHighlight.color = _eliminatedColor;
            }
            else
            {
                // Looked up by index like every other NPC handler.
                int idx = _game.NPCs.IndexOf(p);
                if (idx >= 0 && idx < _npcSlots.Count)
                {
                    var slot = _npcSlots[idx];
                    if (slot.Highlight != null) slot.Highlight.color = _eliminatedColor;
                    // Half opacity, matching what UpdateParticipantDisplays applies to eliminated
                    // NPCs.
                    if (slot.Group != null) slot.Group.alpha = 0.5f;
                }
            }

            // TextMeshPro rich-text color tag around the message.
            if (_statusText != null)
                _statusText.text = $"<color=#FF6666>{p.Name} eliminated!</color>";
        }

        /// <summary>
        /// Only the status message changes; the bet label updates on the next RefreshUI.
        /// </summary>
        private void OnBetIncreased(int newBet)
        {
            if (_statusText != null)
                _statusText.text = $"<color=#FFD700>Stakes increased to {newBet}!</color>";
        }

        /// <summary>
        /// The winner's name comes from the game; the color only reflects whether the player won.
        /// </summary>
        private void OnGameOver(string winner, bool playerWon)
        {
            // Green if the player won, red otherwise.
            string color = playerWon ? "#00FF00" : "#FF4444";
            if (_statusText != null)
                _statusText.text = $"<color={color}>{winner} wins the tournament!</color>";
        }

        // ===============================================================
        // UI Refresh
        // ===============================================================

        private void RefreshUI()
        {
            // Buttons are shown only when it is the player's turn and the game allows the action.
            bool isPlayerTurn = _game.State == TournamentState.PlayerTurn;
            // Each action's availability is queried once and used for both visibility and
            // interactability.
            bool canHit = _game.CanPlayerHit();
            bool canStand = _game.CanPlayerStand();
            bool canDouble = _game.CanPlayerDouble();
            bool canSplit = _game.CanPlayerSplit();
            bool canSurrender = _game.CanPlayerSurrender();

            // The start button is shown only once the tournament is over, for a restart.
            _startButton.gameObject.SetActive(_game.State == TournamentState.GameOver);
            _hitButton.gameObject.SetActive(isPlayerTurn && canHit);
            _standButton.gameObject.SetActive(isPlayerTurn && canStand);
            if (_doubleButton != null) _doubleButton.gameObject.SetActive(isPlayerTurn && canDouble);
            if (_splitButton != null) _splitButton.gameObject.SetActive(isPlayerTurn && canSplit);
            if (_surrenderButton != null) _surrenderButton.gameObject.SetActive(isPlayerTurn && canSurrender);

            // Interactability follows the game's permission alone, regardless of whose turn it is;
            // hidden buttons are unaffected either way.
            _hitButton.interactable = canHit;
            _standButton.interactable = canStand;
            if (_doubleButton != null) _doubleButton.interactable = canDouble;
            if (_splitButton != null) _splitButton.interactable = canSplit;
            if (_surrenderButton != null) _surrenderButton.interactable = canSurrender;

            // Half alpha signals that the controls are idle outside the player's turn.
            if (_controlsGroup != null)
                _controlsGroup.alpha = isPlayerTurn ? 1f : 0.5f;

            // Round and bet labels are rewritten on every state change.
            if (_roundText != null)
                _roundText.text = $"Round {_game.CurrentRound}";
            if (_betText != null)
                _betText.text = $"Bet: {_game.CurrentBet}";

            // Runs after the controls are updated, so scores and chips match the same state
            // snapshot.
            UpdateParticipantDisplays();
            UpdateDealerDisplay();
        }

        /// <summary>
        /// Rewrites names, scores, chip counts and opacity for the player and every NPC slot from
        /// current game state.
        /// </summary>
        private void UpdateParticipantDisplays()
        {
            // Player
            if (_game.Player != null)
            {
                // Name plus an "(OUT)" tag in gray once eliminated.
                if (_playerNameText != null)
                {
                    string eliminated = _game.Player.IsEliminated ? " <color=#666>(OUT)</color>" : "";
                    _playerNameText.text = _game.Player.Name + eliminated;
                }
                // After a split both hand totals are shown and the active one is bracketed.
                if (_playerScoreText != null)
                {
                    // The split branch needs at least one split hand; otherwise the single hand's
                    // value is shown.
                    if (_game.Player.HasSplit && _game.Player.SplitHands.Count > 0)
                    {
                        // An empty split hand shows "-" in place of a total.
                        string h1 = _game.Player.SplitHands[0].Cards.Count > 0 ? _game.Player.SplitHands[0].Value.ToString() : "-";
                        // The second total shows "-" if there is no second split hand or it has no
                        // cards yet.
                        string h2 = _game.Player.SplitHands.Count > 1 && _game.Player.SplitHands[1].Cards.Count > 0 ? _game.Player.SplitHands[1].Value.ToString() : "-";
                        // Example: totals 15 and 20 with index 1 give "15 | [20]". Any other
                        // index, such as after both hands finish, shows both without brackets.
                        if (_game.Player.CurrentSplitHandIndex == 0)
                            _playerScoreText.text = $"[{h1}] | {h2}";
                        else if (_game.Player.CurrentSplitHandIndex == 1)
                            _playerScoreText.text = $"{h1} | [{h2}]";
                        else
                            _playerScoreText.text = $"{h1} | {h2}";
                    }
                    else
                    {
                        // An empty hand shows nothing rather than a zero.
                        _playerScoreText.text = _game.Player.Hand.Cards.Count > 0
                            ? _game.Player.Hand.Value.ToString() : "";
                    }
                }
                // Uses PlayerDisplayChips so the stack includes chips still staked.
                if (_playerChipStack != null)
                {
                    _playerChipStack.SetCount(PlayerDisplayChips);
                }
            }

            // NPCs
            for (int i = 0; i < _npcSlots.Count; i++)
            {
                // Each slot is updated by position, so slot order must match the NPC list order.
                var slot = _npcSlots[i];
                if (i < _game.NPCs.Count)
                {
                    var npc = _game.NPCs[i];
                    // Records which NPC this slot currently shows.
                    slot.Participant = npc;

                    if (slot.NameText != null)
                    {
                        // Same "(OUT)" tag as the player's name.
                        string eliminated = npc.IsEliminated ? " <color=#666>(OUT)</color>" : "";
                        slot.NameText.text = npc.Name + eliminated;
                    }
                    if (slot.ScoreText != null)
                    {
                        // NPC scores never use split hands; only the main hand's value is shown.
                        slot.ScoreText.text = npc.Hand.Cards.Count > 0
                            ? npc.Hand.Value.ToString() : "";
                    }
                    if (slot.ChipStack != null)
                    {
                        // Stake is added back so betting does not shrink the stack: 200 chips with
                        // 20 bet shows 220, and an eliminated NPC shows 0.
                        int displayChips = npc.IsEliminated ? 0 : npc.Chips + npc.CurrentRoundBet;
                        slot.ChipStack.SetCount(displayChips);
                    }
                    // Dimming here keeps eliminated NPCs faded even after OnRoundStart restored
                    // full opacity.
                    if (slot.Group != null)
                        slot.Group.alpha = npc.IsEliminated ? 0.5f : 1f;
                }
                else
                {
                    // Slots beyond the NPC count are blanked so no stale names or scores remain.
                    if (slot.NameText != null) slot.NameText.text = "";
                    if (slot.ScoreText != null) slot.ScoreText.text = "";
                    // The stack is emptied with a second argument of false, unlike the other
                    // SetCount calls.
                    if (slot.ChipStack != null) slot.ChipStack.SetCount(0, false);
                }
            }
        }

        /// <summary>
        /// Hides the dealer's total until the dealer plays, then shows its true value.
        /// </summary>
        private void UpdateDealerDisplay()
        {
            // The display is optional, so without a score label nothing is done.
            if (_dealerScoreText == null) return;

            // The dealer's total is revealed in the dealer's turn, while results resolve and at
            // game over.
            var state = _game.State;
            if (state == TournamentState.DealerTurn
                || state == TournamentState.Resolving
                || state == TournamentState.GameOver)
            {
                // TrueValue is shown in these states, once the hidden card no longer needs hiding.
                _dealerScoreText.text = _game.DealerHand.TrueValue.ToString();
            }
            else
            {
                // Before the reveal a dealt hand shows "?" and an empty hand shows nothing.
                _dealerScoreText.text = _game.DealerHand.Cards.Count > 0 ? "?" : "";
            }
        }

        // Chips shown include the stake still on the table this round, so the stack does not
        // shrink when a bet is placed (after a split: a stake per split hand and one more per
        // doubled split hand); an eliminated seat always shows zero whatever its fields hold.
        private int PlayerDisplayChips => _game.Player.IsEliminated ? 0 : _game.Player.Chips + _game.Player.CurrentRoundBet
            * (_game.Player.HasSplit ? 2 + _game.Player.SplitHandDoubled.FindAll(d => d).Count : 1);

        /// <summary>
        /// Called at round end to refresh only the chip stacks after payouts.
        /// </summary>
        private void UpdateChipDisplays()
        {
            // Update player chip stack
            if (_playerChipStack != null)
            {
                // Same chip rule as the participant display.
                _playerChipStack.SetCount(PlayerDisplayChips);
            }

            // Update NPC chip stacks
            for (int i = 0; i < _npcSlots.Count && i < _game.NPCs.Count; i++)
            {
                // Loops up to the smaller of the two counts, so extra slots or extra NPCs are
                // skipped rather than indexed past the end.
                if (_npcSlots[i].ChipStack != null)
                {
                    // NPC and slot are paired by index, as everywhere else.
                    var npc = _game.NPCs[i];
                    // Same chips-plus-stake rule as UpdateParticipantDisplays, zero when
                    // eliminated.
                    int displayChips = npc.IsEliminated ? 0 : npc.Chips + npc.CurrentRoundBet;
                    // Here SetCount gets one argument, as in the participant display.
                    _npcSlots[i].ChipStack.SetCount(displayChips);
                }
            }
        }
    }
}
