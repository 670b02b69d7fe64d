/*
 * Builds a tutorial text block from a string. It makes one line object per newline-separated row
 * and fills each line with text pieces and piece icons. Icons are written as {PieceType} tokens,
 * and a '#' anywhere in a row keeps that line's background image. The three pattern objects are
 * cloned for every row and destroyed at the end, so the component expects one SetText call.
 */
using Sellevo.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

    public class TutorialText : MonoBehaviour
    {
        [SerializeField] private GameObject m_linePattern;
        [SerializeField] private GameObject m_textPattern;
        [SerializeField] private GameObject m_imagePattern;

        private VerticalLayoutGroup m_layoutGroup;

        private void Awake()
        {
            m_layoutGroup = GetComponent<VerticalLayoutGroup>();
        }

        public void SetText(string text)
        {
            // Splits on '\n' only, so a "\r\n" string leaves a trailing '\r' in each row.
            string[] rows = text.Split(Convert.ToChar("\n"));

            for(int j = 0; j < rows.Length; ++j)
            {
                string row = rows[j];

                //Создание лайаута для строки
                SortedList<int, PieceType> images = new SortedList<int, PieceType>();
                Transform line = Instantiate(m_linePattern).transform;
                // '#' marks a row to keep its background Image and wider spacing; the mark itself
                // is removed before the text is split.
                bool isLineLayouted = row.IndexOf("#") != -1;

                line.SetParent(transform, false);

                //Поиск и замена {изображений} в строке на символ "@"
                foreach(PieceType type in Enum.GetValues(typeof(PieceType)))
                {
                    string pattern = "{" + type + "}";
                    int index = -1;

                    // Each token is replaced by "@" padded with '\0' to the token's length. That
                    // keeps the row's length fixed, so the positions recorded for later tokens
                    // still match their places in the text. For example, "Tap {A1} or {Saw}"
                    // becomes "Tap @\0\0\0 or @\0\0\0\0", with images at 4 and 12.
                    while((index = row.IndexOf(pattern)) != -1)
                    {
                        images.Add(index, type);
                        row = row.Remove(index, pattern.Length).Insert(index, "@".PadRight(pattern.Length, '\0'));
                    }
                }

                // After padding is removed, the example reads "Tap @ or @", which splits into "Tap
                // ", " or " and "". The SortedList yields icons in text order no matter which enum
                // value was found first.
                row = row.Replace("\0", string.Empty);

                if(!isLineLayouted)
                    Destroy(line.GetComponent<Image>());

                // The layout group is shared, so the spacing set for the last row is the one that
                // stays.
                m_layoutGroup.spacing = isLineLayouted ? 5 : -10;

                row = row.Replace("#", string.Empty);
                string[] views = row.Split(Convert.ToChar("@"));

                for(int i = 0; i < views.Length; ++i)
                {
                    string view = views[i];
                    GameObject viewObj = null;

                    if(!string.IsNullOrEmpty(view))
                    {
                        viewObj = Instantiate(m_textPattern);
                        viewObj.GetComponent<Text>().text = view;
                        viewObj.transform.SetParent(line, false);
                    }

                    // The i-th icon follows the i-th text segment; the final segment after the
                    // last '@' gets no icon, since i then equals the icon count.
                    if(i >= images.Count) continue;

                    GameObject img = Instantiate(m_imagePattern);
                    img.GetComponent<ImageLoader>().TexturePath = GetPathImgByType(images.Values[i]);
                    img.GetComponent<Image>().SetNativeSize();
                    img.transform.SetParent(line, false);
                }
            }

            Destroy(m_linePattern);
            Destroy(m_textPattern);
            Destroy(m_imagePattern);
        }

        /// <summary>
        /// Maps a piece type to its icon resource path; an unmapped type returns an empty path and
        /// trips the assert.
        /// </summary>
        string GetPathImgByType(PieceType type)
        {
            string returnPath = string.Empty;

            switch (type)
            {
                case PieceType.A1:
                    returnPath = "Pieces/firSmall";
                    break;
                case PieceType.A2:
                    returnPath = "Pieces/fir";
                    break;
                case PieceType.A3:
                    returnPath = "Pieces/hovel";
                    break;
                case PieceType.B1:
                    returnPath = "Pieces/thief";
                    break;
                case PieceType.Saw:
                    returnPath = "iconThunder_gs";
                    break;
                case PieceType.Crystal:
                    returnPath = "iconGem_gs";
                    break;
                case PieceType.Obstacle:
                    returnPath = "Pieces/burned";
                    break;
                default:
                    break;
            }

            Sellevo.Core.Logger.Assert(!returnPath.Equals(String.Empty), "TutorialText::GetPathImgByType() - returnPath = string.Empty");

            return returnPath;
        }
    }
