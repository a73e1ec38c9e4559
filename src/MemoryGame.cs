/*
 * Runs a pairs memory game. StartGame destroys the old cards, builds two cards per symbol (up to
 * the lesser of _pairsCount and the sprite count), shuffles them and spawns them under the
 * container. OnCardClicked reveals up to two cards, then a coroutine waits _hideDelay and
 * ResolveCards either marks the pair matched or hides both. When matched pairs reach half the card
 * count, the game completes. PauseGame, also run on disable, cuts the wait short and resolves a
 * pending pair at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MemoryGame : MiniGame
{
    [Header("Cards")]
    [SerializeField] private MemoryCardView _cardPrefab;
    [SerializeField] private Transform _cardsContainer;
    [SerializeField] private Sprite[] _images;

    [Header("Settings")]
    [SerializeField][Range(2, 8)] private int _pairsCount = 4;
    [SerializeField] private float _hideDelay = 0.8f;

    [Header("UI")]
    [SerializeField] private Text _pairsText;

    private MiniGamesService _gamesService;
    private MemoryCardView _firstCard;
    private MemoryCardView _secondCard;
    private int _matchedPairs;
    private bool _isChecking;
    private bool _isCompleted;
    private Coroutine _checkCoroutine;

    private readonly List<MemoryCardView> _cards = new List<MemoryCardView>();

    public override void Initialize(MiniGamesService gamesService)
    {
        _gamesService = gamesService;
        _isCompleted = false;
    }

    public override void StartGame()
    {
        if (_checkCoroutine != null)
        {
            StopCoroutine(_checkCoroutine);
            _checkCoroutine = null;
        }

        foreach (MemoryCardView card in _cards)
        {
            if (card != null) Destroy(card.gameObject);
        }
        _cards.Clear();

        _firstCard = null;
        _secondCard = null;
        _matchedPairs = 0;
        _isChecking = false;
        _isCompleted = false;

        // For example, _pairsCount 4 with 3 sprites gives the ids 0, 0, 1, 1, 2, 2.
        int maxPairs = Mathf.Min(_pairsCount, _images.Length);
        var ids = new List<int>();
        for (int i = 0; i < maxPairs; i++)
        {
            ids.Add(i);
            ids.Add(i);
        }

        // Fisher–Yates shuffle: each position i swaps with a random index from 0 to i inclusive,
        // since Random.Range with ints excludes its upper bound.
        for (int i = ids.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (ids[i], ids[j]) = (ids[j], ids[i]);
        }

        foreach (int id in ids)
        {
            MemoryCardView card = Instantiate(_cardPrefab, _cardsContainer);
            card.Initialize(this, id, _images[id]);
            _cards.Add(card);
        }

        UpdateUI();
    }

    public override void PauseGame()
    {
        if (_checkCoroutine != null)
        {
            StopCoroutine(_checkCoroutine);
            _checkCoroutine = null;
        }

        // The flips are finished first so that Hide can act, since Flip ignores calls while a card
        // is animating.
        _firstCard?.CompleteFlip();
        _secondCard?.CompleteFlip();

        if (_secondCard != null)
        {
            ResolveCards();
        }
    }

    private void ResolveCards()
    {
        if (_firstCard == null || _secondCard == null) return;

        if (_firstCard.SymbolId == _secondCard.SymbolId)
        {
            _firstCard.SetMatched();
            _secondCard.SetMatched();
            _matchedPairs++;
        }
        else
        {
            _firstCard.Hide();
            _secondCard.Hide();
            _gamesService.PlayFlipCardSound();
            _gamesService.PlayIncorrectSound();
        }

        _firstCard = null;
        _secondCard = null;
        _isChecking = false;
        _checkCoroutine = null;

        UpdateUI();

        // With 4 pairs there are 8 cards, so the fourth match completes the game.
        if (_matchedPairs >= _cards.Count / 2)
        {
            CompleteGame();
        }
    }

    protected override void CompleteGame()
    {
        base.CompleteGame();
    }

    public void OnCardClicked(MemoryCardView card)
    {
        if (_isChecking || _isCompleted) return;
        if (card.IsMatched) return;
        // Clicking the first card again, or any card while two are being checked, does nothing.
        if (card == _firstCard) return;
        if (card.IsRevealed) return;

        card.Reveal();
        _gamesService.PlayFlipCardSound();

        if (_firstCard == null)
        {
            _firstCard = card;
            return;
        }

        _secondCard = card;
        _isChecking = true;

        UpdateUI();

        // The coroutine handle is kept so that PauseGame or StartGame can stop it.
        _checkCoroutine = StartCoroutine(CheckCards());
    }

    private void UpdateUI()
    {
        _pairsText.text = $"{_matchedPairs}/{_cards.Count / 2}";
    }

    private IEnumerator CheckCards()
    {
        yield return new WaitForSeconds(_hideDelay);
        ResolveCards();
    }

    private void OnDisable()
    {
        PauseGame();
    }
}
