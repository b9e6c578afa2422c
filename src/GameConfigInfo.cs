/*
 * Holds product and URL configuration that is filled into public fields from outside and then
 * prepared by Init. Init reverses the Product array, gives each product a Code derived from its
 * ID, and indexes products by ID for GetProduct. GetListInfo filters products by type and
 * visibility, and GetUrl looks up URLs by enum value. GetRandProductInfo walks a lazily built
 * shuffle of visible products.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class GameConfigInfo
{
		private Dictionary<uint, ProductInfo> _productDic = new Dictionary<uint, ProductInfo> ();
		private List<int> randIndexAry = new List<int> ();
		private int randIndex = 0;
		public ProductInfo[] Product;
		public Dictionary<string, string> UrlInfo;

		public enum EUrlType : int
		{
				yijianfankui = 0,
				vipBuy,
				vipExplain,
				memReward,
				join,
				abount,
				help,
				createAr,
				doupai,
				tiaokuan,
				iosFail,
		}

		public class ProductInfo
		{
				public uint ID;
				public int ProductType;
				public string Title;
				public string Intro;
				public string URL;
				public int FileType;
				public string PreviewTex;
				public bool ShowInList;
				public string Sign;
				public string URLSign;
				public int Vip;
				public string FileName;
				public string FileName2;
				public int Width;
				public int Height;
				public int Del;
				public string Code;

				public bool IsLocal {
						get;
						set;
				}

				public string GetFileName ()
				{
						// Model files use FileName on Android and FileName2 on other platforms;
						// every other file type uses FileName.
						if (FileType == (int)AppDefine.ELocalType.Model) {
								if (Application.platform == RuntimePlatform.Android) {
										return FileName;
								} else {
										return FileName2;
								}
						} else {
								return FileName;
						}
				}
				public bool IsDel { //商品是否已经删除
						get {
								return Del > 0;
						}
				}

				public bool IsShowInList {
						get {
								// A negative Del counts as neither deleted nor listable.
								return ShowInList && (Del == 0);
						}
				}
		}

		public void Init ()
		{
				_productDic.Clear ();
				// With Product [A,B,C] the loop fills [C,B,A]. When two products share an ID, the
				// later dictionary write wins, which is the one that came first in the original
				// array. Calling Init twice restores the original order.
				ProductInfo[] tempArray = new ProductInfo[Product.Length];
				for (int i = 0; i < tempArray.Length; i++) {
						int index = tempArray.Length - i - 1;
						tempArray [i] = Product [index];
						ProductInfo info = tempArray [i];
						info.Code = Utility.Util.GetCode ((int)info.ID);
						this._productDic [info.ID] = info;
				}
				this.Product = tempArray;
		}

		public string GetUrl (EUrlType urlType)
		{
				// The key is the enum's number as text, so help looks up "6".
				string key = ((int)urlType).ToString ();
				if (this.UrlInfo.ContainsKey (key)) {
						return this.UrlInfo [key];
				}
				return string.Empty;
		}

		public List<ProductInfo> GetListInfo (EProductType eType)
		{
				List<ProductInfo> showPageInfoList = new List<ProductInfo> ();
				ProductInfo info = null;
				for (int i = 0; i < Product.Length; ++i) {
						info = Product [i];
						if (info != null) {
								if ((info.ProductType == (int)eType) && info.IsShowInList) {
										showPageInfoList.Add (info);
								}
						}
				}
				return showPageInfoList;
		}

		public void CreateRandArray ()
		{
				for (int i = 0; i < Product.Length; ++i) {
						// Indices point into Product as it is ordered at build time, so reordering
						// Product afterwards, as Init does, changes which products they select. ID
						// 45 is left out along with unlisted products.
						if (Product [i].ID != 45 && Product [i].IsShowInList) {
								randIndexAry.Add (i);
						}
				}

				int swapIndex = 0;
				int tmp = 0;
				// Each position swaps with a random position anywhere in the list.
				for (int i = 0; i < randIndexAry.Count; ++i) {
						swapIndex = UnityEngine.Random.Range (0, randIndexAry.Count);
						tmp = randIndexAry [i];
						randIndexAry [i] = randIndexAry [swapIndex];
						randIndexAry [swapIndex] = tmp;
				}
		}

		public ProductInfo GetRandProductInfo (int ignoreId = -1)
		{
				if (randIndexAry.Count <= 0) {
						CreateRandArray ();
				}

				// Products come out in shuffled order, and after the last one the same order
				// starts again; the list is only built while it is empty, so it is never
				// reshuffled.
				int i = randIndexAry [randIndex];
				++randIndex;
				if (randIndex >= randIndexAry.Count) {
						randIndex = 0;
				}

				return Product [i];
		}

		public ProductInfo GetProduct (uint id)
		{
				if (_productDic.ContainsKey (id)) {
						return _productDic [id];
				}
				return null;
		}
}
