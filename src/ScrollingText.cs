using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Scrolls the text left when its rendered width is wider than its own rect. It waits waitTime
/// before each pass and again at the end, then jumps back to the start.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class ScrollingText : MonoBehaviour
{
    [SerializeField] private float scrollSpeed;      // Hız değeri
    [SerializeField] private float waitTime;         // Bekleme süresi
    [SerializeField] private bool alignToRight;      // Sağa hizalama durumu
    [SerializeField] private bool autoScroll;      // Otomatik Scroll
    
    private TextMeshProUGUI m_textMeshPro;           // Text component'i
    private Vector2 m_initialPosition;                // Metnin başlangıç konumu
    private float m_scrollLimit;                      // Metnin ekranı geçtiği nokta
    private float m_timer;                            // Zamanlayıcı
    private float m_textWidth;                        // Metnin genişliği
    private bool m_movingToRight;                    // Scroll doğru
    private RectTransform m_rectTransform;          // RectTransform bileşeni

    /// <summary>
    /// Metin değiştirme
    /// </summary>
    /// <param name="text">hizalanması istenen text</param>
    /// <param name="color">text rengi</param>
    /// <param name="scroll">true -> scroll aktif edilir</param>
    public void SetColoredTextAndRestart(string text, Color color, bool scroll = true)
    {
        m_textMeshPro.color = color;
        SetTextAndRestart(text, scroll);
    }
    
    /// <summary>
    /// Metin değiştirme
    /// </summary>
    /// <param name="text">hizalanması istenen text</param>
    /// <param name="scroll">true -> scroll aktif edilir</param>
    public void SetTextAndRestart(string text, bool scroll = true)
    {
        // Reset must run after StartScrollCalc, because it places the text using the width and
        // scroll flag that StartScrollCalc has just worked out.
        m_textMeshPro.text = text;
        StartScrollCalc();
        Reset();
        // The scroll argument can only turn scrolling off. Text that fits its rect never scrolls,
        // whatever is passed.
        if (_isScrolling)
            _isScrolling = scroll;
    }
    
    /// <summary>
    /// Metin değiştirme
    /// </summary>
    /// <param name="text">hizalanması istenen text</param>
    /// <param name="color">text rengi</param>
    /// <param name="scroll">true -> scroll aktif edilir</param>
    public void SetColoredText(string text, Color color, bool scroll = true)
    {
        m_textMeshPro.color = color;
        SetTextWide(text, scroll);
    }
    
    private void Update()
    {
        
        // While m_movingToRight is set, the text rests at the limit until waitTime has passed and
        // Reset moves it back. Otherwise it holds for waitTime, then moves left at scrollSpeed
        // units per second.
        if (!_isScrolling) return;
        // Zamanlayıcıyı güncelle
        m_timer += Time.deltaTime;

        // Beklemenizi geçene kadar bekle
        if (m_movingToRight)
        {
            if (m_timer >= waitTime)
            {
                // Bekleme süresi doldu
                Reset();
            }
        }
        else if (m_timer >= waitTime)
        {
            // Metni scroll et
            m_rectTransform.anchoredPosition = new Vector2(m_rectTransform.anchoredPosition.x - scrollSpeed * Time.deltaTime, m_initialPosition.y);

            // Metni tekrar başa al
            if (m_rectTransform.anchoredPosition.x <= m_scrollLimit)
            {
                m_movingToRight = true;
                // Snapping to the limit stops a long frame from leaving the text past the end of
                // its travel.
                m_rectTransform.anchoredPosition = new Vector2(m_scrollLimit, m_initialPosition.y);
                m_timer = 0f;
            }
        }
    }
    
    private void Awake()
    {
        m_textMeshPro = GetComponent<TextMeshProUGUI>();
        m_rectTransform = GetComponent<RectTransform>();
        // The start position is captured once here. Every reset returns to it, so later changes to
        // anchoredPosition from outside are overwritten.
        m_initialPosition = m_rectTransform.anchoredPosition;
        if (!m_textMeshPro)
            gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // With autoScroll off, the width and limit from the last text-setting call stay in use.
        if (autoScroll)
        {
            StartScrollCalc();
        }
        Reset();
    }

    private bool _isScrolling;

    private void StartScrollCalc()
    {
        // The mesh is rebuilt before measuring, so the width reflects text that was assigned this
        // frame.
        m_textMeshPro.ForceMeshUpdate();
        
        
        
        m_textWidth = m_textMeshPro.GetRenderedValues(false).x - 40;
        // Example: text 500 wide in a 300-wide rect scrolls, and a left-aligned limit is initial x
        // minus 200.
        _isScrolling = m_textWidth > m_rectTransform.rect.width;
        // Metni sağa veya sola hizalama
        if (alignToRight)
        {
            // Sağa hizalanır
            m_scrollLimit = m_initialPosition.x;
        }
        else
        {
            // Sola hizalanır
            m_scrollLimit = m_initialPosition.x - (m_textWidth - m_rectTransform.rect.width);
        }
    }


    private void AutoScroll()
    {
        m_textMeshPro.ForceMeshUpdate(true);
        m_textWidth = m_textMeshPro.GetRenderedValues(false).x - 652f;
        _isScrolling = m_textWidth > m_rectTransform.rect.width;
        // Metni sağa veya sola hizalama
        if (alignToRight)
        {
            // Sağa hizalanır
            m_scrollLimit = m_initialPosition.x;
        }
        else
        {
            // Sola hizalanır
            m_scrollLimit = m_initialPosition.x - (m_textWidth - m_rectTransform.rect.width);
        }
    }

    /// <summary>
    /// Metin değiştirme
    /// </summary>
    /// <param name="text">hizalanması istenen text</param>
    /// <param name="color">text rengi</param>
    /// <param name="scroll">true -> scroll aktif edilir</param>
    public void SetColoredTextWide(string text, Color color, bool scroll = true)
    {
        m_textMeshPro.color = color;
        SetTextWide(text, scroll);
    }

    /// <summary>
    /// Metin değiştirme
    /// </summary>
    /// <param name="text">hizalanması istenen text</param>
    /// <param name="scroll">true -> scroll aktif edilir</param>
    public void SetTextWide(string text, bool scroll = true)
    {
        m_textMeshPro.text = text;
        AutoScroll();
        Reset();
        if (_isScrolling)
            _isScrolling = scroll;
    }
    
    private void Reset()
    {
        if (_isScrolling)
        {
            if (alignToRight)
            {
                // Right-aligned text starts shifted right by the overflow and scrolls back to the
                // start position. With an overflow of 200 it starts at x + 200 and ends at x.
                m_rectTransform.anchoredPosition = new Vector2(m_initialPosition.x + (m_textWidth - m_rectTransform.rect.width), m_initialPosition.y);
            }
            else
            {
                m_textMeshPro.rectTransform.anchoredPosition = m_initialPosition;

            }
        }
        else
        {
            m_rectTransform.anchoredPosition = m_initialPosition;
            // When not scrolling, the timer and direction are left as they are, because Update
            // returns early.
            return;
        }
        m_timer = 0f; // Zamanlayıcıyı sıfırla
        m_movingToRight = false; // Scroll işlemiyle ilişkili durumu sıfırla
        
    }
}
