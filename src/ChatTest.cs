/*
 * Drives a test chat screen: incoming server text becomes colored bubbles in a scroll view, and
 * typed text is sent to the server prefixed with the pet's name. Update watches the socket
 * connection. Each time it goes from disconnected to connected, Update sends one login message,
 * using the send button's interactable state as the remembered flag. A slider-driven counter also
 * tracks how many items are shown against a cap of 54 and enables the add and remove buttons to
 * match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatTest : MonoBehaviour
{

	public GameObject ChatBubblePrefab;
	public GameObject ChatMenkoiPrefab;
	public SocketMonoBehaviour ChatClient;
	public Button ChatSendButton;
	public InputField ChatInputField;
	public Image Menkoi;
	public GameObject ChatViewContent;
	public Button AddButton;
	public Button RemoveButton;
	public Slider QuantitySlider;
	public Text QuantityText;
	public Scrollbar VerticalScrollBar;
	public Text StatusText;
	int _currentQuantity = 0;
	int _currentSliderQuantity = 0;
	const int MaxCount = 54;
	readonly Stack<GameObject> Menkois = new Stack<GameObject>();

	public GameObject LoadingContainer;
	public Slider LoadingProgSlider;
	public Text LoadingProgText;
	
	int _precomputeTotalCount = 0;
	int _precomputeCurrentCount = 0;
	
	int _loadingTotalCount = 0;
	int _loadingCurrentCount = 0;
	bool _loading = false;
	float _startLoadTime;
	bool _precompute;

	List<string> _swfToLoad = new List<string>();

	void Start ()
	{
		// Starting disabled makes the first connected frame in Update count as a new connection,
		// which triggers the login.
		ChatSendButton.interactable = false;
		ChatClient.TcpConnection.OnMessageReceived += OnMessageRecieved;
		ChatSendButton.onClick.AddListener(SendChatMessage);
		RemoveButton.onClick.AddListener(Remove);
		QuantitySlider.onValueChanged.AddListener(value => RefreshUI());
	}

	void OnMessageRecieved (ServerToClient message)
	{
		// Only plain text messages are shown; None and any other case are ignored.
		switch (message.OneOfCase)
		{
			case ServerToClient.OneOfOneofCase.None:
				break;
            case ServerToClient.OneOfOneofCase.SimpleMessage:
                WriteLineToChat(message.SimpleMessage.Text);
                break;
        }
    }

	void Update ()
	{
		if (_loading)
		{
			if (_precompute)
			{
				LoadingProgText.text = "Calculating anim weight... " + _precomputeCurrentCount + " / " + _precomputeTotalCount;
				LoadingProgSlider.value = (float) _precomputeCurrentCount / (float) _precomputeTotalCount;
				if (_precomputeCurrentCount >= _precomputeTotalCount)
				{
					_precompute = false;
					Debug.LogError("total=" + _loadingTotalCount);
				}
			}
			else
			{
				LoadingProgText.text = "Preloading anims... " + _loadingCurrentCount + " / " + _loadingTotalCount;
				LoadingProgSlider.value = (float) _loadingCurrentCount / (float) _loadingTotalCount;
				if (_loadingCurrentCount >= _loadingTotalCount)
				{
					_loading = false;
					Debug.LogError("Full load in " + (Time.time - _startLoadTime));
				}
			}
		}

		bool wasConnected = ChatSendButton.interactable;
		ChatSendButton.interactable = ChatClient.Connected;
		if (!wasConnected && ChatClient.Connected)
		{
			ClientToServer message = new ClientToServer();
			Login login = new Login();
			login.Name = GameHandler.Instance.PetDataController.Name;
			message.Login = login;
			ChatClient.SendToServer(message);
		}
	}

	private class ChatPlayer
	{
		readonly Color _color;
		readonly string _ip;

		public ChatPlayer(Color color, string ip)
		{
			_color = color;
			_ip = ip;
		}

		public Color Color
		{
			get { return _color; }
		}

		public string Ip
		{
			get { return _ip; }
		}
	}

	readonly Dictionary<string, ChatPlayer> _chatPlayers = new Dictionary<string, ChatPlayer>();
	static int _currentPlayerIndex = 0;
	ChatPlayer CheckPlayer(string line)
	{
		string ip;
		try
		{
			var entry = line.Split('[')[1];
			ip = entry.Split(':')[0];
		}
		catch (System.Exception)
		{
			_currentPlayerIndex++;
			ip = _currentPlayerIndex.ToString();
		}
		if (!_chatPlayers.ContainsKey(ip))
		{
			// Red stays below 0.5, and green or blue is divided by 4 instead of 2 when the
			// component before it exceeds 0.4. For example, a red of 0.45 limits green to below
			// 0.25, which keeps text colors dark.
			float red = Random.value / 2f;
			float green = Random.value / (red > .4 ? 4 : 2);
			float blue = Random.value / (green > .4 ? 4 : 2);
			var color = new Color(red, green, blue, 1f);
			_chatPlayers.Add(ip, new ChatPlayer(color, ip));
		}

		return _chatPlayers[ip];
	}

	void WriteLineToChat(string line)
	{
		var player = CheckPlayer(line);
		var go = Instantiate(ChatBubblePrefab);
		var goText = go.transform.GetComponentInChildren<Text>();
		goText.text = line;
		goText.color = player.Color;
		go.transform.SetParent(ChatViewContent.transform);
		go.transform.localScale = Vector3.one;
		VerticalScrollBar.value = 0;
	}

	public void SendChatMessage()
	{
		var name = GameHandler.Instance.PetDataController.Name;
		var message = new ClientToServer();
		SimpleMessage simpleMessage = new SimpleMessage();
		simpleMessage.Text = name + " : " + ChatInputField.text;
		message.SimpleMessage = simpleMessage;
		ChatClient.SendToServer(message);
		
		// The field is cleared right after sending, without waiting for the server.
		ChatInputField.text = string.Empty;
	}

	public void Remove()
	{
		// Pops as many items as the slider shows, so the stack must hold at least that many.
		// RefreshUI only enables the remove button when the counted quantity covers that number.
		for (int i = 0; i < _currentSliderQuantity; i++)
		{ 
			GameObject go = Menkois.Pop();
			Destroy(go);
		}
		_currentQuantity -= _currentSliderQuantity;

		RefreshUI();
	}

	public void RefreshUI()
	{
		// The slider's 0..1 value is scaled to 0..54 and truncated, so 0.5 gives 27. With 30 shown
		// and 27 selected, adding would reach 57 and is disabled, while removing would leave 3 and
		// is enabled.
		_currentSliderQuantity = (int)(QuantitySlider.value * MaxCount);
		QuantityText.text = _currentSliderQuantity.ToString();
		StatusText.text = "Status : " + _currentQuantity + " Menkoi(s) affiché(s)";
		AddButton.interactable = _currentSliderQuantity > 0 && !(_currentSliderQuantity + _currentQuantity > MaxCount);
		RemoveButton.interactable = _currentSliderQuantity > 0 && !(_currentQuantity - _currentSliderQuantity < 0);
	}

	public void Quit()
	{
		SceneHandler.Load("Scenes/main");
	}

	const int MenkoyByLine = 6;

}
