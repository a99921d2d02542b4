using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Blackjack
{
    /// <summary>
    /// Main game controller for the Blackjack Tournament.
    /// Handles game flow, dealing, and coordinates NPC turns.
    /// </summary>
    public class BlackjackTournament : MonoBehaviour
    {
        [Header("Name Sources (reads from TMP at start)")]
        [SerializeField] private TMP_Text _playerNameText;
        [SerializeField] private TMP_Text _npc1NameText;
        [SerializeField] private TMP_Text _npc2NameText;

        [Header("Game Settings")]
        [SerializeField] private int _startingChips = 10;
        [SerializeField] private int _baseBetAmount = 1;
        [SerializeField] private int _roundsUntilDouble = 3; // Every N rounds, bet increases by one
        [SerializeField] private int _winBonus = 1; // Bonus chip for winning
        [SerializeField] private int _deckCount = 4;
        [SerializeField] private string _defaultPlayerName = "Player";
        [SerializeField] private string _defaultNpc1Name = "NPC 1";
        [SerializeField] private string _defaultNpc2Name = "NPC 2";

        [Header("Timing")]
        [SerializeField] private float _dealDelay = 0.3f;
        [SerializeField] private float _actionDelay = 0.6f;
        [SerializeField] private float _resolveDelay = 1.5f;
        [SerializeField] private float _roundEndDelay = 2f;

        [Header("Game End References")]
        [SerializeField] private GameObject _playerWinObject;
        [SerializeField] private GameObject _playerLoseObject;
        [SerializeField] private TMP_Text _winnerNameText;

        [Header("Audio")]
        [SerializeField] private BlackjackAudio _audio;

        // Game State
        public TournamentState State { get; private set; }
        public Participant Player { get; private set; }
        public List<Participant> NPCs { get; } = new List<Participant>();
        public List<Participant> AllParticipants { get; } = new List<Participant>();
        public Hand DealerHand { get; } = new Hand();
        public int CurrentRound { get; private set; }
        /// <summary>
        /// Bet grows by one every _roundsUntilDouble rounds rather than doubling. With base 1 and
        /// N=3, rounds 1-3 bet 1, rounds 4-6 bet 2, round 7 bets 3. CurrentRound 0 gives base minus
        /// 0 in integer division.
        /// </summary>
        public int CurrentBet => _baseBetAmount + (CurrentRound - 1) / _roundsUntilDouble;
        public int WinBonus => _winBonus;
        /// <summary>The chips staked this round by all participants.</summary>
        public int PotSize => AllParticipants.Sum(p => p.CurrentRoundBet);

        private Deck _deck;
        private bool _isProcessingAction;

        // Events
        public event Action OnStateChanged;
        public event Action<Participant, Card> OnCardDealt;
        public event Action<Card> OnDealerCardDealt;
        public event Action OnDealerReveal;
        public event Action<Participant> OnParticipantEliminated;
        public event Action<Participant> OnParticipantTurnStart;
        public event Action<Participant, RoundOutcome> OnParticipantRoundResult;
        public event Action<int> OnBetIncreased; // New bet value
        public event Action<string, bool> OnGameOver; // Winner name, is player

        // Round events
        public event Action OnRoundStart;
        public event Action OnRoundEnd;

        private void Awake()
        {
            // Hide end-game UI objects at start
            if (_playerWinObject != null) _playerWinObject.SetActive(false);
            if (_playerLoseObject != null) _playerLoseObject.SetActive(false);
        }

        /// <summary>
        /// Auto-start tournament when component is enabled.
        /// </summary>
        private void OnEnable()
        {
            // Every enable starts a fresh tournament, and OnDisable stops all coroutines.
            // Disabling and re-enabling the component mid-game restarts it from scratch.
            StartCoroutine(AutoStartRoutine());
        }

        private IEnumerator AutoStartRoutine()
        {
            // Wait one frame to ensure all component references are initialized
            yield return null;
            StartTournament();
        }

        private void OnDisable()
        {
            // Stop all coroutines and reset state when disabled
            StopAllCoroutines();
            State = TournamentState.Idle;
        }

        public void StartTournament()
        {
            Awake(); // A restart hides the previous tournament's win or lose object
            CurrentRound = 0;
            NPCs.Clear();
            AllParticipants.Clear();

            // Read names from TMP fields if available
            string playerName = _playerNameText != null && !string.IsNullOrEmpty(_playerNameText.text)
                ? _playerNameText.text
                : _defaultPlayerName;

            string npc1Name = _npc1NameText != null && !string.IsNullOrEmpty(_npc1NameText.text)
                ? _npc1NameText.text
                : _defaultNpc1Name;

            string npc2Name = _npc2NameText != null && !string.IsNullOrEmpty(_npc2NameText.text)
                ? _npc2NameText.text
                : _defaultNpc2Name;

            // Create player
            Player = new Participant(playerName, ParticipantType.Player, _startingChips, 0.5f);
            AllParticipants.Add(Player);

            // Create NPCs with random intelligence
            NPCs.Add(new Participant(npc1Name, ParticipantType.NPC, _startingChips, UnityEngine.Random.Range(0.2f, 0.9f)));
            AllParticipants.Add(NPCs[0]);

            NPCs.Add(new Participant(npc2Name, ParticipantType.NPC, _startingChips, UnityEngine.Random.Range(0.2f, 0.9f)));
            AllParticipants.Add(NPCs[1]);

            _deck = new Deck(_deckCount);

            // Play tournament start sound
            _audio?.PlayDelayed(_audio.SFX?.RoundStart, 0.1f);

            StartCoroutine(StartNextRound());
        }

        public void PlayerHit()
        {
            if (State != TournamentState.PlayerTurn) return;
            if (Player.IsEliminated || Player.ActiveHand.IsBusted) return;
            if (_isProcessingAction) return;

            _audio?.PlayButtonClick();
            _isProcessingAction = true;
            StartCoroutine(PlayerHitRoutine());
        }

        public void PlayerStand()
        {
            if (State != TournamentState.PlayerTurn) return;
            if (_isProcessingAction) return;

            _audio?.PlayButtonClick();
            _isProcessingAction = true;
            StartCoroutine(PlayerStandRoutine());
        }

        public void PlayerDouble()
        {
            if (State != TournamentState.PlayerTurn) return;
            if (!CanPlayerDouble()) return;
            if (_isProcessingAction) return;

            _audio?.PlayButtonClick();
            _isProcessingAction = true;

            // Double the bet (for this split hand or main hand)
            int additionalBet = Player.CurrentRoundBet;
            Player.Chips -= additionalBet;
            if (!Player.HasSplit) Player.CurrentRoundBet += additionalBet; // Split: SplitHandDoubled

            // Mark which hand was doubled
            if (Player.HasSplit)
            {
                Player.SplitHandDoubled[Player.CurrentSplitHandIndex] = true;
            }
            else
            {
                Player.HasDoubled = true;
            }

            _audio?.PlayChipPlace();
            StartCoroutine(PlayerDoubleRoutine());
        }

        public void PlayerSplit()
        {
            if (State != TournamentState.PlayerTurn) return;
            if (!CanPlayerSplit()) return;
            if (_isProcessingAction) return;

            _audio?.PlayButtonClick();
            _isProcessingAction = true;

            // Deduct the split bet (same amount as original bet)
            Player.Chips -= Player.CurrentRoundBet;
            _audio?.PlayChipPlace();

            // Get the two cards from the original hand
            Card card1 = Player.Hand.Cards[0];
            Card card2 = Player.Hand.Cards[1];

            // Clear the original hand and create split hands
            Player.Hand.Clear();

            Hand splitHand1 = new Hand();
            splitHand1.Add(card1);
            Player.SplitHands.Add(splitHand1);
            Player.SplitHandDoubled.Add(false);
            Player.SplitOutcomes.Add(RoundOutcome.Pending);

            Hand splitHand2 = new Hand();
            splitHand2.Add(card2);
            Player.SplitHands.Add(splitHand2);
            Player.SplitHandDoubled.Add(false);
            Player.SplitOutcomes.Add(RoundOutcome.Pending);

            Player.CurrentSplitHandIndex = 0;
            OnStateChanged?.Invoke();

            // Deal one card to each split hand
            StartCoroutine(DealToSplitHandRoutine());
        }

        public void PlayerSurrender()
        {
            if (State != TournamentState.PlayerTurn) return;
            if (!CanPlayerSurrender()) return;
            if (_isProcessingAction) return;

            _audio?.PlayButtonClick();

            // Return half the bet to chips
            int returnAmount = Player.CurrentRoundBet / 2;
            Player.Chips += returnAmount;
            Player.CurrentRoundBet = 0; // Settled: the stake is no longer on the table

            Player.HasSurrendered = true;
            Player.HasActedThisRound = true;
            Player.LastOutcome = RoundOutcome.Surrendered;
            // The outcome is announced now, before the dealer plays, because ResolveRound skips
            // surrendered players.
            OnParticipantRoundResult?.Invoke(Player, RoundOutcome.Surrendered);

            // Move to next phase - dealer takes cards
            StartCoroutine(ProcessNPCTurns());
        }

        public bool CanPlayerDouble()
        {
            if (State != TournamentState.PlayerTurn) return false;
            if (Player.HasSurrendered) return false;
            if (Player.IsAllIn) return false; // Can't double when all-in

            Hand hand = Player.ActiveHand;
            // Doubling is allowed only on a two-card hand. After a split the second card comes
            // from DealToSplitHandRoutine, so a split hand qualifies once it is dealt.
            if (hand.Cards.Count != 2) return false;
            if (hand.IsBusted) return false;
            if (Player.Chips < Player.CurrentRoundBet) return false;

            // For split hands, check if already doubled
            if (Player.HasSplit && Player.SplitHandDoubled[Player.CurrentSplitHandIndex])
                return false;

            // For original hand, check if already doubled
            if (!Player.HasSplit && Player.HasDoubled)
                return false;

            return true;
        }

        public bool CanPlayerSplit()
        {
            if (State != TournamentState.PlayerTurn) return false;
            if (Player.HasSplit) return false; // No resplitting
            if (Player.HasSurrendered) return false;
            if (Player.IsAllIn) return false;
            if (Player.Chips < Player.CurrentRoundBet) return false;
            return Player.CanSplit();
        }

        public bool CanPlayerSurrender()
        {
            if (State != TournamentState.PlayerTurn) return false;
            if (Player.HasSplit) return false; // Can't surrender after split
            if (Player.HasSurrendered) return false;
            // Checking the original hand with two cards also rules out surrender after a hit.
            if (Player.Hand.Cards.Count != 2) return false; // Original hand only has 2 cards
            return true;
        }

        public bool CanPlayerHit()
        {
            if (State != TournamentState.PlayerTurn) return false;
            if (Player.HasSurrendered) return false;
            // At 21 or more the player cannot hit. The routines stand automatically at 21 anyway.
            return !Player.ActiveHand.IsBusted && Player.ActiveHand.TrueValue < 21;
        }

        public bool CanPlayerStand()
        {
            return State == TournamentState.PlayerTurn && !Player.HasSurrendered;
        }

        private IEnumerator DealToSplitHandRoutine()
        {
            yield return new WaitForSeconds(_dealDelay);

            Card card = _deck.Draw();
            if (card != null)
            {
                card.IsFaceUp = true;
                Player.ActiveHand.Add(card);
                OnCardDealt?.Invoke(Player, card);
                _audio?.PlayCardDeal();
            }

            OnStateChanged?.Invoke();

            // Auto 21 — immediately advance to next hand or NPCs
            if (Player.ActiveHand.TrueValue == 21)
            {
                yield return new WaitForSeconds(_actionDelay);
                yield return StartCoroutine(PlayerStandRoutine());
            }
            else
            {
                _isProcessingAction = false;
            }
        }

        private IEnumerator PlayerStandRoutine()
        {
            // If we have splits, move to next hand
            if (Player.HasSplit)
            {
                // The index runs past the last split hand when all are done. Code reading
                // ActiveHand after this point must not assume the index is valid.
                Player.CurrentSplitHandIndex++;

                if (Player.CurrentSplitHandIndex < Player.SplitHands.Count)
                {
                    // There's another split hand to play
                    OnStateChanged?.Invoke();
                    yield return StartCoroutine(DealToSplitHandRoutine());
                    // Returning here keeps the NPC phase from starting while split hands remain.
                    // DealToSplitHandRoutine clears the busy flag, or stands again on 21, which
                    // calls back into this routine.
                    yield break; // Early return - _isProcessingAction set by DealToSplitHandRoutine
                }
                // else: all split hands done, proceed to NPCs
            }

            // No more hands, proceed to NPC phase
            Player.HasActedThisRound = true;
            yield return StartCoroutine(ProcessNPCTurns());
        }

        private IEnumerator PlayerDoubleRoutine()
        {
            Hand hand = Player.ActiveHand;

            // Draw exactly one card
            Card card = _deck.Draw();
            if (card != null)
            {
                card.IsFaceUp = true;
                hand.Add(card);
                OnCardDealt?.Invoke(Player, card);
                _audio?.PlayCardDeal();
            }

            OnStateChanged?.Invoke();
            yield return new WaitForSeconds(_actionDelay);

            // If busted, play bust sound and record the outcome
            if (hand.IsBusted)
            {
                _audio?.PlayBust();
                if (Player.HasSplit)
                {
                    Player.SplitOutcomes[Player.CurrentSplitHandIndex] = RoundOutcome.Bust;
                }
                else
                {
                    Player.LastOutcome = RoundOutcome.Bust;
                }
            }

            // After double, player's turn continues to next split hand or NPCs
            yield return StartCoroutine(PlayerStandRoutine());
        }

        /// <summary>
        /// Gets the list of participants still in the game.
        /// </summary>
        public List<Participant> GetActiveParticipants()
        {
            return AllParticipants.Where(p => !p.IsEliminated).ToList();
        }

        /// <summary>
        /// Gets the dealer's up card value (for NPC decisions).
        /// </summary>
        public int GetDealerUpCardValue()
        {
            Card upCard = DealerHand.Cards.FirstOrDefault(c => c.IsFaceUp);
            return upCard?.Value ?? 0;
        }

        private IEnumerator StartNextRound()
        {
            Debug.Log($"[Blackjack] === StartNextRound called. CurrentRound before increment: {CurrentRound} ===");

            // Increment round and check for bet increase
            // CurrentRound==0 is a sentinel for "first round" — never treat it as a bet increase.
            int previousBet = CurrentRound > 0 ? _baseBetAmount + (CurrentRound - 1) / _roundsUntilDouble : 0;
            CurrentRound++;
            int newBet = CurrentBet;

            // Notify bet increase BEFORE cards are dealt
            if (newBet > previousBet && CurrentRound > 1)
            {
                _audio?.PlayBetIncrease();
                OnBetIncreased?.Invoke(newBet);
                yield return new WaitForSeconds(0.5f); // Brief pause to show notification
            }

            // Recreate deck if needed
            if (_deck.CardsRemaining < 20)
            {
                _deck = new Deck(_deckCount);
            }
            DealerHand.Clear();

            // Reset participants for new round
            foreach (var p in AllParticipants)
            {
                p.ResetForRound();
            }

            OnRoundStart?.Invoke();
            State = TournamentState.Betting;
            OnStateChanged?.Invoke();

            // Place bets
            var active = GetActiveParticipants();
            var newlyEliminated = new List<Participant>();

            foreach (var p in active)
            {
                // Safety check - should already be eliminated
                if (p.Chips <= 0)
                {
                    newlyEliminated.Add(p);
                    continue;
                }

                int bet = newBet;

                // Handle all-in
                if (p.Chips < bet)
                {
                    p.CurrentRoundBet = p.Chips;
                    p.Chips = 0;
                    p.IsAllIn = true;
                }
                else
                {
                    p.CurrentRoundBet = bet;
                    p.Chips -= bet;
                }
                _audio?.PlayChipPlace();
            }

            // Mark newly eliminated participants (those who couldn't bet)
            foreach (var p in newlyEliminated)
            {
                p.IsEliminated = true;
                _audio?.PlayEliminated();
                OnParticipantEliminated?.Invoke(p);
            }

            // Recount active participants (those who could bet)
            active = GetActiveParticipants();

            // Check for game over
            if (active.Count == 1)
            {
                EndTournament(active[0]);
                yield break;
            }

            if (active.Count == 0)
            {
                // Shouldn't happen, but handle gracefully
                var winner = AllParticipants.OrderByDescending(p => p.Chips).First();
                EndTournament(winner);
                yield break;
            }

            // If player is eliminated, simulate the rest automatically
            if (Player.IsEliminated)
            {
                yield return StartCoroutine(SimulateRemainingGame());
                yield break;
            }

            yield return new WaitForSeconds(_actionDelay);
            yield return StartCoroutine(DealInitialCards());
        }

        private IEnumerator DealInitialCards()
        {
            Debug.Log($"[Blackjack] === Starting DealInitialCards for Round {CurrentRound} ===");
            State = TournamentState.Dealing;
            OnStateChanged?.Invoke();

            // CRITICAL: Only deal to ACTIVE participants (those with chips)
            var active = GetActiveParticipants();

            // Clear all hands first to prevent duplicate cards
            foreach (var p in active)
            {
                if (p.Hand.Cards.Count > 0)
                {
                    Debug.LogWarning($"[Blackjack] {p.Name}'s hand was not empty before dealing! Clearing {p.Hand.Cards.Count} cards.");
                    p.Hand.Clear();
                }
                // Index -1 with split hands cleared marks the hand as not split. ActiveHand and
                // HasSplit are assumed to read this state.
                p.SplitHands.Clear();
                p.CurrentSplitHandIndex = -1;
            }
            if (DealerHand.Cards.Count > 0)
            {
                Debug.LogWarning($"[Blackjack] Dealer's hand was not empty before dealing! Clearing {DealerHand.Cards.Count} cards.");
                DealerHand.Clear();
            }

            // Deal first card to each active participant
            foreach (var p in active)
            {
                DealCardTo(p, true);
                _audio?.PlayCardDeal();
                yield return new WaitForSeconds(_dealDelay);
            }

            // Dealer first card (face up)
            DealCardToDealer(true);
            _audio?.PlayCardDeal();
            yield return new WaitForSeconds(_dealDelay);

            // Deal second card to each active participant
            foreach (var p in active)
            {
                DealCardTo(p, true);
                _audio?.PlayCardDeal();
                yield return new WaitForSeconds(_dealDelay);
            }

            // Dealer second card (face down)
            DealCardToDealer(false);
            _audio?.PlayCardDeal();
            yield return new WaitForSeconds(_dealDelay);

            // Check for player blackjack - auto stand
            // NOTE: Do NOT set _isProcessingAction here — it is not yet player turn.
            // Setting it here would permanently block player input after the NPC turns complete.
            if (Player.Hand.IsBlackjack)
            {
                _audio?.PlayBlackjack();
                yield return new WaitForSeconds(0.5f);
                Player.HasActedThisRound = true;
                yield return StartCoroutine(ProcessNPCTurns());
            }
            else
            {
                State = TournamentState.PlayerTurn;
                // The flag is cleared only once the player turn begins. Any earlier path that set
                // it without a later clear would block every player action from then on.
                _isProcessingAction = false; // NOW it's safe to accept player input
                OnParticipantTurnStart?.Invoke(Player);
                OnStateChanged?.Invoke();
            }
        }

        private IEnumerator PlayerHitRoutine()
        {
            Hand hand = Player.ActiveHand;

            Card card = _deck.Draw();
            if (card != null)
            {
                card.IsFaceUp = true;
                hand.Add(card);
                OnCardDealt?.Invoke(Player, card);
                _audio?.PlayCardDeal();
            }

            OnStateChanged?.Invoke();
            yield return new WaitForSeconds(_actionDelay);

            // Auto-advance when busted
            if (hand.IsBusted)
            {
                _audio?.PlayBust();

                // Record the bust outcome
                if (Player.HasSplit)
                {
                    Player.SplitOutcomes[Player.CurrentSplitHandIndex] = RoundOutcome.Bust;
                }
                else
                {
                    Player.LastOutcome = RoundOutcome.Bust;
                }

                yield return StartCoroutine(PlayerStandRoutine());
            }
            // Auto 21 — player can't improve a perfect 21, advance immediately
            else if (hand.TrueValue == 21)
            {
                yield return StartCoroutine(PlayerStandRoutine());
            }
            else
            {
                _isProcessingAction = false;
            }
        }

        private IEnumerator ProcessNPCTurns()
        {
            State = TournamentState.NPCTurns;
            OnStateChanged?.Invoke();

            // The up card is read once. NPC decisions always see the dealer's first face-up card,
            // since the hole card stays hidden until DealerTurn.
            int dealerUpCard = GetDealerUpCardValue();

            foreach (var npc in NPCs)
            {
                if (npc.IsEliminated) continue;

                OnParticipantTurnStart?.Invoke(npc);
                yield return new WaitForSeconds(_actionDelay);

                // Check for blackjack
                if (npc.Hand.IsBlackjack)
                {
                    _audio?.PlayBlackjack();
                    npc.HasActedThisRound = true;
                    continue;
                }

                // NPC plays
                while (npc.ShouldHit(dealerUpCard) && !npc.Hand.IsBusted)
                {
                    DealCardTo(npc, true);
                    _audio?.PlayCardDeal();
                    OnStateChanged?.Invoke();
                    yield return new WaitForSeconds(_actionDelay);
                }

                if (npc.Hand.IsBusted)
                {
                    _audio?.PlayBust();
                    npc.LastOutcome = RoundOutcome.Bust;
                }

                npc.HasActedThisRound = true;
            }

            yield return StartCoroutine(DealerTurn());
        }

        private IEnumerator DealerTurn()
        {
            State = TournamentState.DealerTurn;
            DealerHand.RevealAll();
            _audio?.PlayCardFlip();
            OnDealerReveal?.Invoke();
            OnStateChanged?.Invoke();

            yield return new WaitForSeconds(_actionDelay);

            // Dealer hits on 16 or less, stands on 17+
            while (DealerHand.TrueValue < 17)
            {
                DealCardToDealer(true);
                _audio?.PlayCardDeal();
                OnStateChanged?.Invoke();
                yield return new WaitForSeconds(_actionDelay);
            }

            // Play bust sound if dealer busted
            if (DealerHand.IsBusted)
            {
                _audio?.PlayBust();
            }

            yield return StartCoroutine(ResolveRound());
        }

        private IEnumerator ResolveRound()
        {
            State = TournamentState.Resolving;
            OnStateChanged?.Invoke();

            int dealerValue = DealerHand.TrueValue;
            bool dealerBusted = DealerHand.IsBusted;
            bool dealerBlackjack = DealerHand.IsBlackjack;

            var newlyEliminated = new List<Participant>();

            foreach (var p in GetActiveParticipants())
            {
                // Surrendered players are skipped, so their refund at surrender time is their
                // whole settlement for the round; one it left at 0 chips is still eliminated.
                if (p.HasSurrendered && p.Chips <= 0) newlyEliminated.Add(p);
                if (p.HasSurrendered)
                    continue; // Already resolved when they surrendered

                // Handle split hands for player
                if (p == Player && p.HasSplit)
                {
                    int totalChipChange = 0;
                    int totalStaked = 0;
                    // Each split hand is resolved on the single CurrentRoundBet, although
                    // PlayerSplit took a second stake of the same size from chips.
                    int baseBet = p.CurrentRoundBet;

                    for (int i = 0; i < p.SplitHands.Count; i++)
                    {
                        Hand hand = p.SplitHands[i];
                        // A doubled split hand carries twice the base bet, so its payout and push
                        // refund are doubled too. PlayerDouble does not raise CurrentRoundBet for
                        // split doubles, so baseBet is the base bet.
                        int effectiveBet = p.SplitHandDoubled[i] ? baseBet * 2 : baseBet;

                        RoundOutcome outcome = ResolveHand(hand, dealerValue, dealerBusted, dealerBlackjack, effectiveBet, out int chipChange);
                        p.SplitOutcomes[i] = outcome;
                        totalChipChange += chipChange;
                        totalStaked += effectiveBet;
                    }

                    p.Chips += totalChipChange;
                    p.LastOutcome = GetBestOutcome(p.SplitOutcomes);
                    OnParticipantRoundResult?.Invoke(p, p.LastOutcome);

                    if (totalChipChange > totalStaked)
                        _audio?.PlayChipsWin();
                    else if (totalChipChange < totalStaked)
                        _audio?.PlayChipsLose();
                    else
                        _audio?.PlayPush();
                }
                else
                {
                    // Regular single hand resolution
                    int effectiveBet = p.CurrentRoundBet;
                    RoundOutcome outcome = ResolveHand(p.Hand, dealerValue, dealerBusted, dealerBlackjack, effectiveBet, out int chipChange);
                    p.Chips += chipChange;
                    p.LastOutcome = outcome;

                    OnParticipantRoundResult?.Invoke(p, outcome);

                    // Play audio for result
                    if (p == Player)
                    {
                        switch (outcome)
                        {
                            case RoundOutcome.Win:
                            case RoundOutcome.Blackjack:
                                _audio?.PlayChipsWin();
                                break;
                            case RoundOutcome.Lose:
                            case RoundOutcome.Bust:
                                _audio?.PlayChipsLose();
                                break;
                            case RoundOutcome.Push:
                                _audio?.PlayPush();
                                break;
                        }
                    }
                }

                // Only players at zero chips are eliminated here. Someone who went all-in and lost
                // is caught at this point, since the all-in bet left them at 0.
                if (p.Chips <= 0)
                {
                    newlyEliminated.Add(p);
                }
            }

            // Mark newly eliminated participants
            foreach (var p in newlyEliminated)
            {
                p.IsEliminated = true;
                _audio?.PlayEliminated();
                OnParticipantEliminated?.Invoke(p);
            }

            // Settled: the stakes are paid out or lost, so chips alone are what each one holds
            foreach (var p in AllParticipants) p.CurrentRoundBet = 0;

            OnRoundEnd?.Invoke();
            yield return new WaitForSeconds(_resolveDelay);

            // Start next round after delay
            yield return new WaitForSeconds(_roundEndDelay);

            // Check if game should continue
            var remaining = GetActiveParticipants();
            if (remaining.Count == 1)
            {
                EndTournament(remaining[0]);
                yield break;
            }

            if (remaining.Count == 0)
            {
                // Shouldn't happen, but handle gracefully
                var winner = AllParticipants.OrderByDescending(p => p.Chips).First();
                EndTournament(winner);
                yield break;
            }

            // If player is eliminated, simulate the rest
            if (Player.IsEliminated)
            {
                yield return StartCoroutine(SimulateRemainingGame());
            }
            else
            {
                yield return StartCoroutine(StartNextRound());
            }
        }

        /// <summary>
        /// Resolves a single hand against the dealer.
        /// Returns the outcome and sets chipChange to the amount to add to player's chips.
        /// </summary>
        private RoundOutcome ResolveHand(Hand hand, int dealerValue, bool dealerBusted, bool dealerBlackjack, int effectiveBet, out int chipChange)
        {
            int handValue = hand.TrueValue;
            bool handBusted = hand.IsBusted;
            bool handBlackjack = hand.IsBlackjack;

            chipChange = 0;

            if (handBusted)
            {
                // Bust always loses, even if dealer also busted
                chipChange = 0; // Already deducted bet
                return RoundOutcome.Bust;
            }

            if (handBlackjack && !dealerBlackjack)
            {
                // A natural pays the stake back plus the win bonus plus one more chip. With a bet
                // of 2 and bonus 1, the chip change is 4.
                chipChange = effectiveBet + _winBonus + 1; // +1 extra for blackjack
                return RoundOutcome.Blackjack;
            }

            if (dealerBlackjack && !handBlackjack)
            {
                // A dealer natural beats any other hand, a 21 of three or more cards too.
                chipChange = 0; // Already deducted bet
                return RoundOutcome.Lose;
            }

            if (dealerBusted || handValue > dealerValue)
            {
                // The stake was taken at betting time, so the change here is the stake back plus
                // the bonus. A bet of 2 with bonus 1 adds 3, a net gain of 1.
                chipChange = effectiveBet + _winBonus;
                return RoundOutcome.Win;
            }

            if (handValue == dealerValue)
            {
                chipChange = effectiveBet; // Return bet only
                return RoundOutcome.Push;
            }

            chipChange = 0; // Already deducted bet
            return RoundOutcome.Lose;
        }

        /// <summary>
        /// Returns the "best" outcome from a list of outcomes for display purposes.
        /// </summary>
        private RoundOutcome GetBestOutcome(List<RoundOutcome> outcomes)
        {
            // The priority order is Blackjack, Win, Push, Lose, and anything else reads as Bust.
            // It only labels the result and never affects chips.
            if (outcomes.Contains(RoundOutcome.Blackjack)) return RoundOutcome.Blackjack;
            if (outcomes.Contains(RoundOutcome.Win)) return RoundOutcome.Win;
            if (outcomes.Contains(RoundOutcome.Push)) return RoundOutcome.Push;
            if (outcomes.Contains(RoundOutcome.Lose)) return RoundOutcome.Lose;
            return RoundOutcome.Bust;
        }

        private IEnumerator SimulateRemainingGame()
        {
            // Simulate automatic rounds once the player is out
            while (GetActiveParticipants().Count > 1)
            {
                CurrentRound++;

                // Each active participant places bet
                var active = GetActiveParticipants();
                var bustedParticipants = new List<Participant>();

                foreach (var p in active)
                {
                    p.ResetForRound();
                    if (p.Chips <= 0)
                    {
                        bustedParticipants.Add(p);
                        continue;
                    }

                    // A bet is capped by the stack, so a participant short on chips goes all-in
                    // and drops to 0 when they lose.
                    int bet = Mathf.Min(p.Chips, CurrentBet);
                    p.CurrentRoundBet = bet;
                    p.Chips -= bet;

                    // Simulate result based on intelligence
                    // Higher intelligence = higher chance of winning
                    float winChance = 0.4f + (p.Intelligence * 0.2f);
                    bool wins = UnityEngine.Random.value < winChance;

                    if (wins)
                    {
                        p.Chips += bet + _winBonus; // Win back bet + bonus chip
                    }
                    p.CurrentRoundBet = 0; // Settled
                    // Losing = nothing more lost (bet already deducted)

                    // Check if this participant is now busted
                    if (p.Chips <= 0 && !bustedParticipants.Contains(p))
                    {
                        bustedParticipants.Add(p);
                    }
                }

                // Mark newly busted participants as eliminated
                foreach (var p in bustedParticipants)
                {
                    if (!p.IsEliminated)
                    {
                        p.IsEliminated = true;
                        OnParticipantEliminated?.Invoke(p);
                    }
                }

                OnStateChanged?.Invoke();
                yield return new WaitForSeconds(0.1f);

                // Everyone busted at once: the non-player with the most chips wins
                if (GetActiveParticipants().Count == 0)
                {
                    // The player is excluded because they are already out. Chips are all 0 here,
                    // so the winner is the first NPC in list order.
                    var winner = AllParticipants.Where(p => p != Player).OrderByDescending(p => p.Chips).First();
                    EndTournament(winner);
                    yield break;
                }
            }

            // This is null only if the loop ended with nobody active, and EndTournament then shows
            // "Nobody".
            var finalWinner = GetActiveParticipants().FirstOrDefault();
            EndTournament(finalWinner);
        }

        private void EndTournament(Participant winner)
        {
            State = TournamentState.GameOver;

            string winnerName = winner?.Name ?? "Nobody";
            bool playerWins = winner == Player;

            // Update winner name text
            if (_winnerNameText != null)
            {
                _winnerNameText.text = winnerName;
            }

            // Show appropriate victory/defeat GameObject
            if (playerWins)
            {
                if (_playerWinObject != null) _playerWinObject.SetActive(true);
                if (_playerLoseObject != null) _playerLoseObject.SetActive(false);
                _audio?.PlayTournamentWin();
            }
            else
            {
                if (_playerWinObject != null) _playerWinObject.SetActive(false);
                if (_playerLoseObject != null) _playerLoseObject.SetActive(true);
                _audio?.PlayTournamentLose();
            }

            OnGameOver?.Invoke(winnerName, playerWins);
            OnStateChanged?.Invoke();
        }

        private void DealCardTo(Participant p, bool faceUp)
        {
            Card card = _deck.Draw();
            if (card != null)
            {
                card.IsFaceUp = faceUp;
                p.Hand.Add(card);
                Debug.Log($"[Blackjack] Dealt {card.Rank} of {card.Suit} to {p.Name}. Hand now has {p.Hand.Cards.Count} cards.");
                OnCardDealt?.Invoke(p, card);
            }
        }

        private void DealCardToDealer(bool faceUp)
        {
            Card card = _deck.Draw();
            if (card != null)
            {
                card.IsFaceUp = faceUp;
                DealerHand.Add(card);
                Debug.Log($"[Blackjack] Dealt {card.Rank} of {card.Suit} to Dealer. Hand now has {DealerHand.Cards.Count} cards.");
                OnDealerCardDealt?.Invoke(card);
            }
        }
    }
}
