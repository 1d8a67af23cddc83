/*
 * Holds the fixed strings used to name avatar meshes, the skeleton root, attach-point tags and
 * skeleton bones, plus two enums that number the bone slots. BIPSNAMEINDEX_PC lists the same 33
 * bones in the same order as the BIPSNAME constants, and BIPSNAMEINDEX_PCEX lists the four
 * BIPSNAMEEX ones in their order. An enum value cast to int can therefore index a bone array, and
 * the constant at the same position gives that bone's name. Nothing here holds state.
 */
using UnityEngine;

namespace OBLEFEN.Defines
{
	public static class AVATORMESHDEF
	{
		public const string MESHNAME_FACE = "face";
		public const string MESHNAME_BODY = "body";

		/// <summary>
		/// Root bone name; unlike the BIPSNAME values it has no leading space.
		/// </summary>
		public const string MESHNAME_BIP = "Bip01";

		// 装着位置ポイント=============================================
		public const string MODELTAG_HURT = "taghurt";		// 受けダメージエフェクト位置
		public const string MODELTAG_LSHIELD = "taglshied";	// 左シールド
		public const string MODELTAG_RSHIELD = "tagrshied";	// 右シールド
		public const string MODELTAG_LWEAPON = "taglhand";	// 左手武器・アクセサリ
		public const string MODELTAG_RWEAPON = "tagrhand";	// 右手武器・アクセサリ
		// 4次
		public const string BIPSNAMEEX_IVANLUP = "Ivan_l01";
		public const string BIPSNAMEEX_IVANLDOWN = "Ivan_l02";
		public const string BIPSNAMEEX_IVANRUP= "Ivan_r01";
		public const string BIPSNAMEEX_IVANRDOWN = "Ivan_r02";

		// Bip名称07.06.13
		public const string BIPSNAME_FOOTSTEPS = " Footsteps";
		/// <summary>
		/// Every BIPSNAME value starts with a space, and that space is part of the string, so it
		/// must be kept whenever the value is compared or joined to another string.
		/// </summary>
		public const string BIPSNAME_PELVIS = " Pelvis";
		public const string BIPSNAME_SPINE = " Spine";
		public const string BIPSNAME_SPINE1 = " Spine1";
		public const string BIPSNAME_SPINE2 = " Spine2";
		public const string BIPSNAME_NECK = " Neck";
		public const string BIPSNAME_HEAD = " Head";

		/// <summary>
		/// The left arm runs from clavicle to hand, then three fingers, each as a pair named
		/// FingerN and FingerN1 (the UP and DOWN constants); the right side below repeats the same
		/// order.
		/// </summary>
		public const string BIPSNAME_LCLAVICLE = " L Clavicle";
		public const string BIPSNAME_LUPPERARM = " L UpperArm";
		public const string BIPSNAME_LFOREARM = " L Forearm";
		public const string BIPSNAME_LHAND = " L Hand";
		public const string BIPSNAME_LFINGER0UP = " L Finger0";
		public const string BIPSNAME_LFINGER0DOWN = " L Finger01";
		public const string BIPSNAME_LFINGER1UP = " L Finger1";
		public const string BIPSNAME_LFINGER1DOWN = " L Finger11";
		public const string BIPSNAME_LFINGER2UP = " L Finger2";
		public const string BIPSNAME_LFINGER2DOWN = " L Finger21";

		public const string BIPSNAME_LTHIGH = " L Thigh";
		public const string BIPSNAME_LCALF = " L Calf";
		public const string BIPSNAME_LFOOT = " L Foot";

		public const string BIPSNAME_RCLAVICLE = " R Clavicle";
		public const string BIPSNAME_RUPPERARM = " R UpperArm";
		public const string BIPSNAME_RFOREARM = " R Forearm";
		public const string BIPSNAME_RHAND = " R Hand";
		public const string BIPSNAME_RFINGER0UP = " R Finger0";
		public const string BIPSNAME_RFINGER0DOWN = " R Finger01";
		public const string BIPSNAME_RFINGER1UP = " R Finger1";
		public const string BIPSNAME_RFINGER1DOWN = " R Finger11";
		public const string BIPSNAME_RFINGER2UP = " R Finger2";
		public const string BIPSNAME_RFINGER2DOWN = " R Finger21";

		public const string BIPSNAME_RTHIGH = " R Thigh";
		public const string BIPSNAME_RCALF = " R Calf";
		public const string BIPSNAME_RFOOT = " R Foot";


		// 任意装着位置ポイント==========================================
		public const string MODELTAG_TAGPOINT01 = "tagwp01";		// 任意位置01
		public const string MODELTAG_TAGPOINT02 = "tagwp02";		// 任意位置02
		public const string MODELTAG_TAGPOINT03 = "tagwp03";		// 任意位置03
		public const string MODELTAG_TAGPOINT04 = "tagwp04";		// 任意位置04
		public const string MODELTAG_TAGPOINT05 = "tagwp05";		// 任意位置05

		// 表情
		public const string FACEEMOTION_NAME = "EMOTION";		// blendshape表情付けアニメーションのファイル名(inner.csvに使用されフェイススタイルの部分選択に使用すると設定が消えるのでこの名前では駄目)
	}

    /// <summary>
	/// 各BIPボーンの名称定義.m_BipBone[(int)BIPSNAMEINDEX_PC.*]で参照
	/// </summary>
	public enum BIPSNAMEINDEX_PC
	{
		/// <summary>
		/// Values run from 0 in the same order as the BIPSNAME constants: FOOTSTEPS 0, PELVIS 1,
		/// HEAD 6, LCLAVICLE 7, LFOOT 19, RCLAVICLE 20, RFOOT 32. Inserting or reordering an entry
		/// shifts every later index and breaks the pairing with the name constants.
		/// </summary>
		FOOTSTEPS = 0,

		PELVIS,
		SPINE,
		SPINE1,
		SPINE2,
		NECK,
		HEAD,

		//左手
		LCLAVICLE,
		LUPPERARM,
		LFOREARM,

		LHAND,
		LFINGER0,
		LFINGER01,

		LFINGER1,
		LFINGER11,

		LFINGER2,
		LFINGER21,

		//左足
		LTHIGH,
		LCALF,
		LFOOT,

		//右手
		RCLAVICLE,
		RUPPERARM,
		RFOREARM,

		RHAND,
		RFINGER0,
		RFINGER01,

		RFINGER1,
		RFINGER11,

		RFINGER2,
		RFINGER21,

		//右足
		RTHIGH,
		RCALF,
		RFOOT,

		/// <summary>
		/// LENGTH comes out as 33, the number of bone entries before it, which is the size an array
		/// indexed by this enum needs.
		/// </summary>
		LENGTH,
	}

	/// <summary>
	/// PCボーンの定義.m_BaseBoneex[(int)BIPSNAMEINDEX_PCEX.*]で参照
	/// </summary>
	public enum BIPSNAMEINDEX_PCEX
	{
		/// <summary>
		/// Indexes the four BIPSNAMEEX bones in their declared order: TAGLIVAN_UP 0 pairs with
		/// BIPSNAMEEX_IVANLUP, TAGLIVAN_DOWN 1 with IVANLDOWN, TAGRIVAN_UP 2 with IVANRUP,
		/// TAGRIVAN_DOWN 3 with IVANRDOWN.
		/// </summary>
		TAGLIVAN_UP = 0,
		TAGLIVAN_DOWN,

		TAGRIVAN_UP,
		TAGRIVAN_DOWN,
		/// <summary>
		/// LENGTH comes out as 4, the count of entries before it.
		/// </summary>
		LENGTH,
	}
}
