/*
 * Bridges Unity to a native iOS in-app purchase layer. Outgoing calls join product IDs with "|"
 * and hand them to native functions for store setup, product setup, payment and restore. Incoming
 * notices arrive as private one-string methods. The product-detail notices split a "|"-separated
 * payload with the parsing helpers and replace the matching public list. The purchase, cancel,
 * restore and validation notices forward to static delegates. Each detail list is replaced by its
 * own notice, so the lists line up by index only when the native side sends matching order and
 * counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;


public class IOSStoreManager : MonoBehaviour {
	/// <summary>
	/// 內購產品索引,內建0為類型錯誤,1為成功取得,2為連線問題
	/// </summary>
	public List<int> IOSIndex=new List<int>();
	/// <summary>
	/// 每個物件的編號
	/// </summary>
	public  List<string> ProductID=new List<string>();
	/// <summary>
	///  顯示的商品名稱
	/// </summary>
	public  List<string> ProductName=new List<string>();
	/// <summary>
	/// 顯示的描述
	/// </summary>
	public  List<string> ProductDescription=new List<string>();	
	/// <summary>
	/// 依照價格格式撈出的顯示價格
	/// </summary>
	public  List<string> ProductPrice= new List<string>();	
	/// <summary>
	/// 是否已經下載過該內容
	/// </summary>
	public  List<bool> ProductIsDownload= new List<bool>();

	public delegate void FinishBuyEvent(string ProductID);
	public delegate void ValidateProductEvent(List<string> Results);
	//完成交易事件(使用)
	public static FinishBuyEvent OnUseProduct=null;
	//取消交易事件
	public static FinishBuyEvent CancelBuy;
	//完成恢復事件
	public static FinishBuyEvent OnCompleteRestore;
	//取消恢復事件
	public static FinishBuyEvent OnCancelRestore;
	//完成驗證事件
	public static ValidateProductEvent ValidateFinish;

	
	void Start () {
 		// Kept across scene loads so the notice methods below stay on a live object.
 		DontDestroyOnLoad(this.gameObject);
	}
	
	//原生商店(商品編號以"|"組合)
	[DllImport("__Internal")] private static extern void Store_Init(string ProductIds);
	/// <summary>
	/// Each of these takes a single "|"-joined string, which StringCombo produces.
	/// </summary>
	[DllImport("__Internal")] private static extern void Store_ProductInit(string ProductIds);
	[DllImport("__Internal")] private static extern void Store_PaymentRequest(string ProductId);
	[DllImport("__Internal")] private static extern void Store_Restore();
	
	/// <summary>
	/// 通知狀態管理器(交易物件)
	/// </summary>
	/// <param name="InputProductIds">商品編號的陣列</param>
	public void _StoreInit(string[] InputProductIds)
	{
		// StringCombo drops empty IDs except the last one, so blank entries in the middle of the
		// array add no separators.
		Store_Init(StringCombo(InputProductIds));
	}

	/// <summary>
	/// 通知狀態管理器(交易物件)
	/// </summary>
	/// <param name="InputProductIds">商品編號的List</param>
	public  void _StoreInit(List<string> InputProductIds)
	{
		Store_Init(StringCombo(InputProductIds));
	}

	/// <summary>
	/// 通知產品管理器(交易物件)
	/// </summary>
	/// <param name="InputProductIds">商品編號的陣列</param>
	public  void _ProductInit(string[] InputProductIds)
	{
		Store_ProductInit(StringCombo(InputProductIds));
	}
	
	/// <summary>
	/// 通知產品管理器(交易物件)
	/// </summary>
	/// <param name="InputProductIds">商品編號的List</param>
	public  void _ProductInit(List<string> InputProductIds)
	{
		Store_ProductInit(StringCombo(InputProductIds));
	}
	
	/// <summary>
	/// 使用ID請求付費(要先給予固定清單內容)
	/// </summary>
	/// <param name="InputProductId">Input product identifier.</param>
	public  void _PaymentRequest(string InputProductId)
	{
		// A single product ID is passed through unjoined.
		Store_PaymentRequest(InputProductId);
	}

	/// <summary>
	/// 可恢復交易
	/// </summary>
	public  void _Restore()
	{
		Store_Restore();
	}

	//接收(顯示或讀取外部驗證出錯誤問題)
	void SendInvalidProductID(string ProductIds)
	{
		// Only logs; invalid IDs are neither stored nor forwarded.
		Debug.Log("Unity-無效產品編號"+ProductIds);
	}

	//驗證物件是否正確
	void ValidateProductFinish(string ResultsMessage)
	{
		if(ValidateFinish!=null){
			// The result string is split on "|" before handlers see it, so empty segments never
			// reach them.
			ValidateFinish(ParsingStrings(ResultsMessage));
		}
	}

	//ios標準流程(可以略過)內購產品索引
	void SendIndex(string indexs)
	{
		Debug.Log("Unity-索引編號資訊"+indexs);
		// An empty payload keeps the previous IOSIndex. A non-empty one replaces it even when
		// parsing yields nothing, as with "||", and segments that fail to parse become -1.
		if(indexs.Length>0){
			IOSIndex=Parsingints(indexs);
			if(IOSIndex.Count==0){
				Debug.Log("index無資料");	
			}
		}else{
			Debug.Log("index無資料");	
		}
	}
	
	//ios標準流程(可以略過)內購產品ID
	void SendProductID(string ids)
	{
		Debug.Log("Unity-產品ID資訊"+ids);
		if(ids.Length>0){
			// Same rule as SendIndex: empty input keeps the old list, and any non-empty input
			// replaces it.
			ProductID=ParsingStrings(ids);
			if(ProductID.Count==0){
				Debug.Log("產品ID無資料");	
			}
		}else{
			Debug.Log("產品ID無資料");	
		}
	}
	
	//ios標準流程(可以略過)內購產品名稱
	void SendProductName(string names)
	{
		Debug.Log("Unity-產品名稱資訊"+names);
		if(names.Length>0){
			ProductName=ParsingStrings(names);
			if(ProductName.Count==0){
				Debug.Log("產品名稱無資料");	
			}
		}else{
			Debug.Log("產品名稱無資料");	
		}
	}

	//ios標準流程(可以略過)內購產品描述
	void SendProductDescription(string Descriptions)
	{
		Debug.Log("Unity-描述資訊"+Descriptions);
		if(Descriptions.Length>0){
			ProductDescription=ParsingStrings(Descriptions);
			if(ProductDescription.Count==0){
				Debug.Log("產品描述無資料");	
			}
		}else{
			Debug.Log("產品描述無資料");	
		}
	}

	//ios標準流程(可以略過)內購產品價格
	void SendProductPrice(string prices)
	{
		Debug.Log("Unity-價格資訊"+prices);
		if(prices.Length>0){
			ProductPrice=ParsingStrings(prices);
			if(ProductPrice.Count==0){
				Debug.Log("價格資訊無資料");	
			}
		}else{
			Debug.Log("價格資訊無資料");	
		}
	}

	//ios標準流程(可以略過)內購產品是否已下載
	void SendProductIsDownload(string isDownloads)
	{
		Debug.Log("Unity-是否下載資訊"+isDownloads);
		if(isDownloads.Length>0){
			// Entries are read with bool.TryParse, which accepts "true" and "false" in any letter
			// case; anything else, such as "1", becomes false.
			ProductIsDownload=Parsingbools(isDownloads);
			if(ProductIsDownload.Count==0){
				Debug.Log("是否下載無資料");	
			}
		}else{
			Debug.Log("是否下載無資料");	
		}
	}
	
	/// <summary>
	/// 收到完成付款
	/// </summary>
	/// <param name="productId">Product identifier.</param>
	void UseProduct(string productId)
	{
		Debug.Log("Unity-使用產品:"+productId);
		//呼叫Delegate
		if(OnUseProduct!=null)
		{
			// The product ID from the native notice is passed on unchanged; nothing is recorded
			// here.
			OnUseProduct(productId);
		}
	}
	
	/// <summary>
	/// 收到取消付款
	/// </summary>
	/// <param name="productId">Product identifier.</param>
	void CancelTransaction(string productId)
	{
		Debug.Log("Unity-取消交易:"+productId);
		//呼叫Delegate
		if(CancelBuy!=null)
		{
			CancelBuy(productId);
		}
	}

	//付款取消時的恢復事件
	void CancelRestore(string Message)
	{
		if(OnCancelRestore!=null){
			OnCancelRestore(Message);
		}
	}
	
	//付款成功時的恢復事件
	void CompleteRestore(string Message)
	{
		if(OnCompleteRestore!=null){
			OnCompleteRestore(Message);
		}
	}
	
	
	/// <summary>
	/// 解析(給予字串陣列)
	/// </summary>
	/// <returns>The strings.</returns>
	/// <param name="InputStr">Input string.</param>
	List<string> ParsingStrings(string InputStr)
	{
		// Splits on "|" and drops empty segments: "a||b|" gives [a, b], and empty input gives an
		// empty list.
		List<string> ReturnData= new List<string>();
		
		if(InputStr.Length>0){
			
			string OldStr=InputStr;
			// Each outer pass takes one segment, and every pass removes at least one character
			// from OldStr, so InputStr.Length passes are always enough. The loop stops early once
			// OldStr is empty.
			for(int j=0;j<InputStr.Length;j++)
			{
				if(OldStr.Length>0){
					//切割第一條字串
					string Data=string.Empty;
					
					// Moves characters from OldStr into Data one at a time until a separator or
					// the end of the text closes the segment.
					for(int i=0;i<=InputStr.Length;i++)
					{
						if(OldStr.Length>0)
						{
							//切割字串
							string newChar = OldStr.Substring(0,1);
							//刪除字串並設定
							OldStr= OldStr.Remove(0,1);
							
							//判斷是否為擋板
							if(newChar !="|"){
								//累加字元
								Data+=newChar;
							}else{
								//增加到字串
								if(Data.Length>0){
									// A separator with nothing before it adds no entry, which is
									// how empty segments are dropped.
									ReturnData.Add(Data);
								}
								//離開
								break;
							}
						}else{
							//增加到字串
							if(Data.Length>0){
								// Reaching the end flushes the last segment, so input without a
								// trailing "|" still keeps its final item.
								ReturnData.Add(Data);
							}
							break;
						}
					}
				}else{
					break;
				}
			}
			
		}
				
		return ReturnData;
	}
	
	/// <summary>
	/// 解析(給予整數陣列)
	/// </summary>
	/// <returns>The ints.</returns>
	/// <param name="InputStr">Input string.</param>
	List<int> Parsingints(string InputStr)
	{
		// Splits like ParsingStrings, but a segment that Int32.TryParse rejects is stored as -1,
		// which keeps positions: "3|x|5" gives [3, -1, 5].
		List<int> ReturnData= new List<int>();
		
		if(InputStr.Length>0){
			
			string OldStr=InputStr;
			for(int j=0;j<InputStr.Length;j++)
			{
				if(OldStr.Length>0){
					//切割第一條字串
					string Data=string.Empty;
					
					for(int i=0;i<=InputStr.Length;i++)
					{
						if(OldStr.Length>0)
						{
							//切割字串
							string newChar = OldStr.Substring(0,1);
							//刪除字串並設定
							OldStr= OldStr.Remove(0,1);
							
							//判斷是否為擋板
							if(newChar !="|"){
								//累加字元
								Data+=newChar;
							}else{
								//增加到字串
								if(Data.Length>0){
									
									int ints;
									bool OK=Int32.TryParse(Data,out ints);
									if(OK){
										ReturnData.Add(ints);
									}else{
										ReturnData.Add(-1);
									}
								}
								//離開
								break;
							}
						}else{
							//增加到字串
							if(Data.Length>0){
								
								int ints;
								bool OK=Int32.TryParse(Data,out ints);
								if(OK){
									ReturnData.Add(ints);
								}else{
									ReturnData.Add(-1);
								}
							}
							break;
						}
					}
				}else{
					break;
				}
			}
			
		}
				
		return ReturnData;
	}

	/// <summary>
	/// 解析(給予布林陣列)
	/// </summary>
	/// <returns>The bools.</returns>
	/// <param name="InputStr">Input string.</param>
	List<bool> Parsingbools(string InputStr)
	{
		// Splits like ParsingStrings, and segments that fail to parse become false: "True|1|false"
		// gives [true, false, false].
		List<bool> ReturnData= new List<bool>();
		
		if(InputStr.Length>0){
			
			string OldStr=InputStr;
			for(int j=0;j<InputStr.Length;j++)
			{
				if(OldStr.Length>0){
					//切割第一條字串
					string Data=string.Empty;
					
					for(int i=0;i<=InputStr.Length;i++)
					{
						if(OldStr.Length>0)
						{
							//切割字串
							string newChar = OldStr.Substring(0,1);
							//刪除字串並設定
							OldStr= OldStr.Remove(0,1);
							
							//判斷是否為擋板
							if(newChar !="|"){
								//累加字元
								Data+=newChar;
							}else{
								//增加到字串
								if(Data.Length>0){
									
									bool bools;
									bool OK=bool.TryParse(Data,out bools);
									if(OK){
										ReturnData.Add(bools);
									}else{
										ReturnData.Add(false);
									}
								}
								//離開
								break;
							}
						}else{
							//增加到字串
							if(Data.Length>0){
								bool bools;
								bool OK=bool.TryParse(Data,out bools);
								if(OK){
									ReturnData.Add(bools);
								}else{
									ReturnData.Add(false);
								}
							}
							break;
						}
					}
				}else{
					break;
				}
			}
			
		}
				
		return ReturnData;
	}
	
	/// <summary>
	/// 字串組合器(給予一組String陣列字串)
	/// </summary>
	/// <returns>The combo.</returns>
	/// <param name="Strings">Strings.</param>
	static string StringCombo( string[] Strings)
	{
		
		// Joins with "|", skipping empty entries except the last, which is always appended. [a,
		// "", b] gives "a|b", [a, ""] gives "a|", and an empty array gives an empty string.
		string NewString=string.Empty;
		
		if(Strings.Length>0){
			for( int i=0; i<Strings.Length; i++ )
			{
				
				if( i<Strings.Length-1)
				{
					if(Strings[i].Length>0){
						NewString=NewString+ Strings[i] +"|";
					}
				}else{
					
					// The last entry gets no separator after it.
					NewString +=  Strings[i];
				}
				
			}
		}
		
		return NewString;
	}
	
	/// <summary>
	/// 字串組合器(給予一組List String字串)
	/// </summary>
	/// <returns>The combo.</returns>
	/// <param name="Strings">Strings.</param>
	static string StringCombo( List<string> Strings)
	{
		// List form of the same join; for the same items it gives the same result as the array
		// form.
		string NewString=string.Empty;
		
		if(Strings.Count>0){
			for( int i=0; i<Strings.Count; i++ )
			{
				
				if( i<Strings.Count-1)
				{
					if(Strings[i].Length>0){
						NewString=NewString+ Strings[i] +"|";
					}
				}else{
					
					NewString +=  Strings[i];
				}
				
			}
		}
		
		return NewString;
	}
	
}
