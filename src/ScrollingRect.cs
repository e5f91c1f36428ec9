/*
 * Slides a child content rect back and forth inside this object's rect when the content is wider
 * than the rect's width minus 15. Awake records where the content starts, and OnEnable calls Reset
 * to put it back there and start a pause. Each Update either counts down that pause or moves the
 * content, then picks the next direction at the turning points, with a pause at each.
 */
using UnityEngine;

public class ScrollingRect : MonoBehaviour
{
    [SerializeField] private float scrollSpeed;      // Hız değeri
    [SerializeField] private float waitTime;         // Bekleme süresi
    private Vector2 m_initialPosition;                // Metnin başlangıç konumu
    private float m_timer;                            // Zamanlayıcı
    private bool m_movingToRight;                    // Sağ tarafa hareket etme durumu
    private bool m_movingToLeft;                     // Sol tarafa hareket etme durumu
    private RectTransform m_rectTransform;          // RectTransform bileşeni
    
    [SerializeField] private RectTransform contentRect;
    private float contentWidth => contentRect.rect.width;                           // Metin nesnesinin genişliği
    
    /// <summary>
    /// Restores the content's start position and zeroes the timer; starting the pause here makes
    /// motion begin only after waitTime.
    /// </summary>
    public void Reset()
    {
        m_timer = 0f;
        m_movingToRight = false;
        MoveToRightTransform = true;
        m_movingToLeft = false;
        contentRect.anchoredPosition = m_initialPosition;
    }
    
    private float size => m_rectTransform.rect.width - 15;

    private bool canScroll => contentWidth > size;

    private bool MoveToRightTransform = true;
    private void OnEnable() { Reset();}
    

    private void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_initialPosition = contentRect.anchoredPosition;
    }

    private void Update()
    {
        if (!canScroll) return;
        
        // Half the overflow, so the limits sit evenly around the start; content width 300 and rect
        // width 215 give (300 - 200) / 2 = 50, so the limits are x - 50 and x + 50.
        float maxOffset = (contentWidth - (m_rectTransform.rect.width - 15)) / 2;
        float leftLimit = m_initialPosition.x - maxOffset;
        float rightLimit = m_initialPosition.x + maxOffset;
        // Pause phase: no movement until the timer reaches waitTime, then clear the flag and zero
        // the timer.
        if (MoveToRightTransform)
        {
            if (m_timer >= waitTime)
            {
                MoveToRightTransform = false;
                m_timer = 0;
            }
            else
            {
                m_timer += Time.deltaTime;
            }
            return;
        }

        float newPosition = contentRect.anchoredPosition.x;

        if (m_movingToRight)
        {
            newPosition += scrollSpeed * Time.deltaTime;
        }
        else
        {
            newPosition -= scrollSpeed * Time.deltaTime;
        }

        // Y is pinned to the start so only x changes.
        contentRect.anchoredPosition = new Vector2(newPosition, m_initialPosition.y);

        // Cycle from the start: left to leftLimit, right to rightLimit, then left back to the
        // start, pausing at each stop.
        if (m_movingToLeft)
        {
            if (contentRect.anchoredPosition.x <= m_initialPosition.x)
            {
                m_movingToLeft = false;
                MoveToRightTransform = true;
            }
        }
        else if (!m_movingToRight && contentRect.anchoredPosition.x <= leftLimit)
        {
            m_movingToRight = true;
            MoveToRightTransform = true;
        }
        else if (contentRect.anchoredPosition.x >= rightLimit)
        {
            m_movingToLeft = true;
            m_movingToRight = false;
            MoveToRightTransform = true;
        }
        
        
    }
}
