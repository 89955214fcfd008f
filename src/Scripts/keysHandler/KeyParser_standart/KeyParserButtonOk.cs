using UnityEngine;

/// <summary>
/// Класс осуществляющий парсинг нажатия клавиши Enter.
/// </summary>
public class KeyParserButtonOk : KeyParser
{

    public GameObject FromButton;

    public override void Start()
    {
        base.Start();
        // удаляем этот парсер из списка парсеров на контроллере.
        // Делается это потому, что данный парсер используется исключительно в окне завершения
        // и не должен работать в других случаях.
        parsersController.RemoveParser(this);
    }

    protected override void KeyEnterProcess()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            EnterProcess("OnUp");
        }
    }

    protected override void EnterProcess(string name)
    {
        // FromButton must carry a MainMenuSlider; its objectSenderDisable goes to every receiver
        // in FromButton's hierarchy, and receivers lacking the method are ignored.
        FromButton.BroadcastMessage(name, FromButton.GetComponent<MainMenuSlider>().objectSenderDisable, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Runs the Enter check every frame regardless of the parser list it was removed from.
    /// </summary>
    public override void Update()
    {
        KeyEnterProcess();
    }
}
