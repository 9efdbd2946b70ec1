/*
 * Builds the display settings for a matrix control from a database record, a matrix type and load
 * information. The constructor creates screen data from the load info's lock-system record and
 * sets default key and cylinder visibility by matrix type. It then overwrites those flags with
 * saved state when the load info carries a structure item.
 */
using System.Windows.Forms;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    /// <summary>
    /// Билдер данных для состояния и отображения на экране матрицы
    /// </summary>
    public class MyMatrixCtrlData
    {
        #region Fields

        /// <summary>
        /// Holds the load info given to the constructor, kept alongside the screen data built from
        /// it.
        /// </summary>
        public KeyMagic.Sources.MyMxLoadInfo m_load_data;

        #endregion


        #region Properties

        /// <summary>
        /// Настройки контрола
        /// </summary>
        public MyMatrixScreenData p_MatrixScreenData
        {
            get;
            set;
        }

        /// <summary>
        /// BaseData - данные БД, прочитанные для набора (ключа, матрицы)
        /// </summary>
        public MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_BaseRec
        {
            get;
            set;
        }

        /// <summary>
        /// Тип Матрицы
        /// </summary>
        public CommonControls.MxDataType p_MxDataType
        {
            get;
            set;
        }

        #endregion


        #region Create

        public MyMatrixCtrlData( MyDbMaster<TblID_Main, FldID_Main>.MyRecB BaseRec, CommonControls.MxDataType MxDataType, KeyMagic.Sources.MyMxLoadInfo load_data )
        {
            p_BaseRec = BaseRec;
            p_MxDataType = MxDataType;
            // load_data must not be null, because it is dereferenced here before any check.
            p_MatrixScreenData = new KeyMagic.Sources.MyMatrixScreenData( load_data.m_recLockSys );
            m_load_data = load_data;

            switch(MxDataType)
            {
                // Key shows keys and turns RotateZM off, while KeySuiting only hides keys.
                case CommonControls.MxDataType.Key: p_MatrixScreenData.p_State.p_Matrix_ShowKeys = true;  p_MatrixScreenData.p_State.p_Matrix_RotateZM = false; break;
                case CommonControls.MxDataType.KeySuiting: p_MatrixScreenData.p_State.p_Matrix_ShowKeys = false; break;
                case CommonControls.MxDataType.CylSuiting: 
                // CylSuiting and Cyl share this branch, and ShowCyls is true only for Cyl, so
                // CylSuiting sets it false.
                case CommonControls.MxDataType.Cyl:         p_MatrixScreenData.p_State.p_Matrix_ShowCyls = MxDataType == CommonControls.MxDataType.Cyl; break;
                // CylSuitingRot and KeyWithoutTrueE keep whatever MyMatrixScreenData set.
                case CommonControls.MxDataType.CylSuitingRot:  break;
                case CommonControls.MxDataType.KeyWithoutTrueE: break;
            }

            // Running after the switch lets saved state replace the type defaults, but RotateZM is
            // not restored, so the Key setting stays.
            if( load_data.m_struct_item != null )
            {
                p_MatrixScreenData.p_State.p_Matrix_ShowKeys = load_data.m_struct_item.m_structitem_state.m_show_key;
                p_MatrixScreenData.p_State.p_Matrix_ShowCyls = load_data.m_struct_item.m_structitem_state.m_show_cyl;
                p_MatrixScreenData.p_State.p_Matrix_KeysInLine = load_data.m_struct_item.m_structitem_state.m_key_in_line;
                p_MatrixScreenData.p_State.p_Matrix_ShowHorNumbers = load_data.m_struct_item.m_structitem_state.m_show_hor_numbers;
                p_MatrixScreenData.p_State.p_Matrix_ShowVerNumbers = load_data.m_struct_item.m_structitem_state.m_show_ver_numbers;
            }
        }
    };
    #endregion
}
