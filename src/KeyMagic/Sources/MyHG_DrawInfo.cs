/*
 * Reads a fixed set of colours from the appearance settings and preloads a few images, all in the
 * constructor, then answers lookups for cell background colours and status images. The colour
 * fields stay public, so callers can read them directly. Both GetImage overloads serve only from
 * caches filled at construction. For any key not cached, they fall back to an error or exclamation
 * image instead of failing.
 */
using CommonClasses;
using System.Drawing;
using System;

namespace KeyMagic.Sources {

    public class MyHG_DrawInfo {

        public Color cForeText;
        public Color cBackSplitter;
        public Color cBack;
        public Color cBackAlternate;
        public Color cBorderDark;
        public Color cBorderLight;
        public Color cBackWire;
        public Color cBackTitle;
        public Color cBackNotChangeable;
        public Color cBackNotChangeableAlternate;
        public Color cBorderWire;

        /// <summary>
        /// Keyed by (set, chg). The pair (false, false) has no entry, so GetImage returns the error
        /// image for it.
        /// </summary>
        MyDictionary<Tuple<bool, bool>, Image> dictImg1;
        MyDictionary<ImgID, Image> dictImg2;
        public MyHG_DrawInfo() {

            dictImg1 = new MyDictionary<Tuple<bool, bool>, Image>() {
                { Tuple.Create( true, false ), MyImageResource.GetImage( ImgID.Mx_X_21x21 ) },
                { Tuple.Create( true, true ), MyImageResource.GetImage( ImgID.Mx_X_Chg_21x21 ) },
                { Tuple.Create( false, true ), MyImageResource.GetImage( ImgID.Mx_Chg_21x21 ) },
            };

            dictImg2 = new MyDictionary<ImgID, Image>();
            foreach( var imgID in new ImgID[] {
                MyStu_YN.m_ImgID_Cyl_YN, MyStu_YN.m_ImgID_Cyl_YN_HG, MyStu_YN.m_ImgID_Key_Free, ImgID.KeySuiting_16x16
            } ) {
                dictImg2.Add( imgID, MyImageResource.GetImage( imgID ) );
            }

            cForeText = MyAppearance.GetColor( ColorID.OverviewHG_Fore_Text );
            cBackTitle = MyAppearance.GetColor( ColorID.OverviewHG_Back_Title );
            cBack = MyAppearance.GetColor( ColorID.OverviewHG_Back );
            cBackAlternate = MyAppearance.GetColor( ColorID.OverviewHG_Back_Alternate );
            cBackNotChangeable = MyAppearance.GetColor( ColorID.OverviewHG_Back_NotChangeable );
            cBackNotChangeableAlternate = MyAppearance.GetColor( ColorID.OverviewHG_Back_NotChangeable_Alternate );
            cBorderWire = MyAppearance.GetColor( ColorID.Matrix_Border_Wire );
            cBackWire = MyAppearance.GetColor( ColorID.Matrix_Back_Wire );
            cBorderLight = MyAppearance.GetColor( ColorID.OverviewHG_Border_Light );
            // One colour read supplies both the dark border and the splitter background.
            cBorderDark = cBackSplitter = MyAppearance.GetColor( ColorID.OverviewHG_Border_Dark );
        }
        /// <summary>
        /// The title area takes precedence over protection, and protection over alternation. In the
        /// title area isAlternate is ignored: the first cell gets cBack and the others get
        /// cBackTitle.
        /// </summary>
        public Color GetColor( bool isAlternate, bool isProtected, bool isTitleArea, bool isFirst ) {

            if( isTitleArea ) {
                return isFirst ? cBack : cBackTitle;

            } else if( isProtected ) {
                return isAlternate ? cBackNotChangeableAlternate : cBackNotChangeable;

            } else {
                return isAlternate ? cBackAlternate : cBack;
            }
        }
        public Image GetImage( bool set, bool chg ) {

            if( dictImg1.TryGetValue( Tuple.Create( set, chg ), out var img ) ) {
                return img;
            }
            return MyImageResource.GetImage( ImgID.Mx_Err_21x21 );
        }
        /// <summary>
        /// Only the four IDs cached in the constructor are served. Any other ID returns the
        /// exclamation image, even if the resource exists.
        /// </summary>
        public Image GetImage( ImgID imgID ) {

            if( dictImg2.TryGetValue( imgID, out var img ) ) {
                return img;
            }
            return MyImageResource.GetImage( ImgID.ExclamationMark_16x16 );
        }
    }
}
