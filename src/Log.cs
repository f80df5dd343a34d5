// SceneController keeps one; nothing is called on it.
public class Log {
}
