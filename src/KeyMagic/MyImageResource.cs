/*
 * Supplies the program's images from embedded resources. Init fills a shared 16x16 ImageList with
 * the Bitmap resources of exactly that size. For one user setting, it also cross-checks resource
 * names against the ImgID enum, and it then warms the caches for the current variant. GetImage
 * maps virtual IDs to concrete ones through MapImgID, then either returns the resource as it is or
 * builds and caches a derived image for the menu and image-control IDs.
 */
using System.Drawing;
using CommonClasses;
using System.Windows.Forms;
using System.Globalization;
using System;

namespace KeyMagic
{
    public static class MyImageResource
    {
        /// <summary>
        /// Prefix that marks virtual IDs; the unused-ID check in Init skips them.
        /// </summary>
        static string Virtual = "Virtual_";
        public static ImageList m_ImgList = null;

        // keys are abstract image ids, values are concrete image ids
        static MyDictionary<ImgID, ImgID[]> m_Dict_VirtualImgMapper = new MyDictionary<ImgID, ImgID[]>()
        {
            { ImgID.Virtual_ImageCtrlPict, new ImgID[] { ImgID.Logo_DK, ImgID.Logo_KM } },
            { ImgID.Virtual_StartupLogo, new ImgID[] { ImgID.ProgPictLogo_DK, ImgID.Logo_KM } },
            { ImgID.Virtual_ProgLogo_16x16, new ImgID[] { ImgID.ProgLogo_DK_16x16, ImgID.ProgLogo_KM_16x16 } },
            { ImgID.Virtual_ProgLogo_64x64, new ImgID[] { ImgID.ProgLogo_DK_64x64, ImgID.ProgLogo_KM_64x64 } },
            { ImgID.Virtual_AddressDefaultLogo, new ImgID[] { ImgID.ProgLogo_DK_128x128, ImgID.ProgLogo_KM_128x128 } },
        };

        // keep a buffered wrapper to access this image for ImageCtrl
        static Image m_ImgCtrlPict_DK = null;
        /// <summary>
        /// Each cache stays null until GetImage first builds it, and is then returned unchanged on
        /// later calls.
        /// </summary>
        static Image m_ImgCtrlPict_KM = null;
        static Image m_ImgLruMenu1_DK = null;
        static Image m_ImgLruMenu2_DK = null;
        static Image m_ImgLruMenu_KM = null;
        static Image m_ImgModulesMenu1_DK = null;
        static Image m_ImgModulesMenu2_DK = null;
        static Image m_ImgModulesMenu_KM = null;

        public static void Init()
        {
            m_ImgList = new ImageList();
            m_ImgList.ColorDepth = ColorDepth.Depth32Bit;
            // Only resources of exactly this size are added, keyed by resource name, so larger
            // logos stay out of the list.
            m_ImgList.ImageSize = new Size(16, 16);

            var resourceSet = Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
            foreach (System.Collections.DictionaryEntry entry in resourceSet)
            {
                // This is an exact type test, so only Bitmap values are taken.
                if (entry.Value.GetType() == typeof(Bitmap))
                {
                    Image img = (Image)entry.Value;
                    if (img.Size == m_ImgList.ImageSize)
                    {
                        m_ImgList.Images.Add((string)entry.Key, img);
                    }
                }
            }

            // Development check for one user value. Every bitmap resource name must parse as an
            // ImgID, and every non-virtual ImgID needs a bitmap resource. Mismatches only show
            // debug message boxes; Init carries on.
            if (MyEnvironment.p_Current.m_User == EnvUser.Beat)
            {
                // check if all ImgIDs are used
                using (var Dict = new MyHashSet<ImgID>())
                {
                    foreach (System.Collections.DictionaryEntry entry in resourceSet)
                    {
                        if (entry.Value.GetType() == typeof(Bitmap))
                        {
                            if (MyTools.TryConvert2Enum<ImgID>((string)entry.Key, out ImgID ImgID))
                            {
                                Dict.Add(ImgID);
                            }
                            else
                            {
                                MyEnvironment.ShowDebugMsgBox("ImgID missing: " + (string)entry.Key);
                            }
                        }
                    }
                    foreach (ImgID ImgID in MyTools.GetEnumValues<ImgID>())
                    {
                        if (!Dict.Contains(ImgID) && !ImgID.ToString().StartsWith(Virtual))
                        {
                            MyEnvironment.ShowDebugMsgBox("ImgID unused: " + ImgID.ToString());
                        }
                    }
                }
            }

            // preload images needed for this variant
            var ImgIDs = (MyDefines.m_ProgVariant == ProgVariant.KeyMag) ?
                new ImgID[] { ImgID.Virtual_ImageCtrlPict, ImgID.Virtual_LruMenu_KM, ImgID.Virtual_ModulesMenu_KM } :
                new ImgID[] {
                    ImgID.Virtual_ImageCtrlPict,
                    ImgID.Virtual_LruMenu1_DK, ImgID.Virtual_LruMenu2_DK,
                    ImgID.Virtual_ModulesMenu1_DK, ImgID.Virtual_ModulesMenu2_DK,
                };
            // Called only to fill the caches ahead of first use; the returned images are
            // discarded.
            foreach (var imgID in ImgIDs)
            {
                GetImage(imgID);
            }
        }

        // Map a virtual ImgID to a concrete ImgID
        public static ImgID MapImgID(ImgID imgID)
        {
            // The mapper array is indexed by the integer value of MyDefines.ProgVarOff. With value
            // 1, Virtual_ProgLogo_16x16 gives ProgLogo_KM_16x16; with 0, it gives
            // ProgLogo_DK_16x16. An ID without an entry, or a value outside the array, comes back
            // unchanged.
            int v = (int)MyDefines.ProgVarOff;
            if (m_Dict_VirtualImgMapper.TryGetValue(imgID, out ImgID[] actual) &&
                v >= 0 && v < actual.Length)
            {
                return actual[v];
            }
            return imgID;
        }

        /****************************************************************************/
        // Get abstract or pure or wrapped image as called for
        public static Image GetImage(ImgID ImgID)
        {
            ImgID actual = MapImgID(ImgID);
            // GetObject returns null when no resource has that name, as for virtual IDs without a
            // mapper entry. Their cases below ignore img, but the default case may return null.
            Image img = (Image)Properties.Resources.ResourceManager.GetObject(actual.ToString());
            // The switch tests the requested ID, not the mapped one, so virtual IDs reach their
            // derived-image branches.
            switch (ImgID)
            {
                case ImgID.Virtual_ImageCtrlPict:
                    // The cache and scaling depend on m_ProgVariant, not on the ProgVarOff slot
                    // that picked img.
                    if (MyDefines.m_ProgVariant == ProgVariant.KeyMag)
                    {
                        if (m_ImgCtrlPict_KM == null)
                        {
                            // The first factor depends on the source width, for example 330f / 660
                            // = 0.5; after the watermark, a second factor of 0.88 follows.
                            m_ImgCtrlPict_KM = img.Scale(330f / img.Width).MakeWatermark().Scale(0.88f);
                        }
                        return m_ImgCtrlPict_KM;
                    }
                    if (m_ImgCtrlPict_DK == null)
                    {
                        // For example, 200f / 800 = 0.25 for an 800-pixel-wide source, with no
                        // watermark in this variant.
                        m_ImgCtrlPict_DK = img.Scale(200f / img.Width);
                    }
                    return m_ImgCtrlPict_DK;
                case ImgID.Virtual_LruMenu_KM:
                    if (m_ImgLruMenu_KM == null)
                    {
                        // The recursive call takes the default branch, so this cache holds the
                        // ProgPict_KM resource itself.
                        m_ImgLruMenu_KM = GetImage(ImgID.ProgPict_KM);
                    }
                    return m_ImgLruMenu_KM;
                case ImgID.Virtual_LruMenu1_DK:
                    if (m_ImgLruMenu1_DK == null)
                    {
                        m_ImgLruMenu1_DK = GetImage(ImgID.ProgPict_DK);
                    }
                    return m_ImgLruMenu1_DK;
                case ImgID.Virtual_LruMenu2_DK:
                    if (m_ImgLruMenu2_DK == null)
                    {
                        m_ImgLruMenu2_DK = GetImage(ImgID.ProgText_DK);
                    }
                    return m_ImgLruMenu2_DK;
                case ImgID.Virtual_ModulesMenu_KM:
                    if (m_ImgModulesMenu_KM == null)
                    {
                        // Derived from its own ProgPict_KM lookup, not from m_ImgLruMenu_KM.
                        m_ImgModulesMenu_KM = GetImage(ImgID.ProgPict_KM).TransformIntensity(0.45f, 0.65f);
                    }
                    return m_ImgModulesMenu_KM;
                case ImgID.Virtual_ModulesMenu1_DK:
                    if (m_ImgModulesMenu1_DK == null)
                    {
                        m_ImgModulesMenu1_DK = GetImage(ImgID.ProgPict_DK).TransformIntensity(50 / 100f, 45 / 100f);
                    }
                    return m_ImgModulesMenu1_DK;
                case ImgID.Virtual_ModulesMenu2_DK:
                    if (m_ImgModulesMenu2_DK == null)
                    {
                        m_ImgModulesMenu2_DK = GetImage(ImgID.ProgText_DK).TransformIntensity(45 / 100f, 45 / 100f);
                    }
                    return m_ImgModulesMenu2_DK;
                default: return img;
            }
        }

        /*****************************************************************/
        public static Image GetImageObj(object ImgObj)
        {
            // Null, or any object that is neither an image nor an ImgID, yields null instead of
            // throwing.
            if (ImgObj != null)
            {
                Type T = ImgObj.GetType();
                // Matches a type whose direct base is Image, such as Bitmap; a class derived from
                // Bitmap fails the test and yields null.
                if (T == typeof(Image) || T.BaseType == typeof(Image))
                {
                    return (Image)ImgObj;
                }
                else if (T == typeof(ImgID))
                {
                    // Boxed ImgID values go through GetImage, so virtual IDs get mapping and
                    // caching too.
                    return MyImageResource.GetImage((ImgID)ImgObj);
                }
            }
            return null;
        }
    }
}
