/*
 * Speaks text aloud through one hidden PowerShell process that loads System.Speech and reads
 * commands from its standard input. Awake keeps a single persistent instance and starts that
 * process. Speak and Stop then write lines to its input. OnDestroy sends the exit word, closes the
 * input, and kills the process if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(AudioSource))]
public class TTSWrapper : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so only this instance owns the
    /// speech process.
    /// </summary>
    public static TTSWrapper Instance;
    
    private Process ttsProcess; 
    /// <summary>
    /// Redirected standard input of the speech process; it stays null when the start fails, which
    /// turns Speak and Stop into no-ops.
    /// </summary>
    private StreamWriter ttsInput;
    private AudioSource audioSource;

    void Awake()
    {
        if (Instance == null) 
        {
            Instance = this; 
            DontDestroyOnLoad(gameObject); 
        }
        else { Destroy(gameObject); return; }
        
        audioSource = GetComponent<AudioSource>();
        InitializeTTS();
    }

    void InitializeTTS()
    {
        Debug.Log("TTS: Initializing for " + Application.platform); 
        
        // --- EXCLUSIVE STANDALONE / EDITOR ENGINE ---
        StartPowerShellProcess();
    }

    // =====================================================
    // ⚠️ STANDALONE / EDITOR BACKEND ENGINE 
    // =====================================================
    void StartPowerShellProcess()
    {
        try
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "powershell.exe";
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardError = true;
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            // UTF-8 without a byte order mark, so the first line the script reads has no BOM
            // character ahead of its text.
            psi.StandardInputEncoding = new UTF8Encoding(false); 

            // Warm-up: speaks a silent space during load so the first real line starts without delay
            string psCommand = "Add-Type -AssemblyName System.Speech; " +
                               "$synth = New-Object System.Speech.Synthesis.SpeechSynthesizer; " +
                               "$synth.SetOutputToDefaultAudioDevice(); " +
                               "$synth.Rate = -2; " +
                               "$synth.Volume = 0; " +
                               "$synth.Speak(' '); " + 
                               "$synth.Volume = 100; " + 
                               "while($true) { " +
                               "    $line = [Console]::In.ReadLine(); " +
                               "    if($line -eq 'EXIT_TTS') { break; } " +
                               "    if($line -eq 'STOP_IMMEDIATELY') { $synth.SpeakAsyncCancelAll(); continue; } " +
                               "    if($line -ne $null -and $line -ne '') { $synth.SpeakAsync($line); } " +
                               "}";
                               
            // The whole script is passed inline inside double quotes, which is why it uses only
            // single-quoted strings.
            psi.Arguments = "-NoProfile -Command \"" + psCommand + "\"";

            ttsProcess = Process.Start(psi);
            ttsInput = ttsProcess.StandardInput;
            Debug.Log("TTS: Standalone/Editor Engine Ready.");
        }
        catch (Exception e)
        {
            Debug.LogError("TTS Standalone Init Error: " + e.Message);
        }
    }

    public void Speak(string message)
    {
        // Null or empty messages send nothing; the script would skip an empty line anyway.
        if (string.IsNullOrEmpty(message)) return;
        // Remove bracketed parts and quotes so it reads clean English context
        string clean = Regex.Replace(message, @"\s*\(.*?\)", "").Replace("\"", "").Replace("'", "");
        // Flushing makes the script's ReadLine see the line at once, and SpeakAsync queues it
        // behind any speech still playing. For example, He said "go" (quickly) becomes He said go.
        if (ttsInput != null) { ttsInput.WriteLine(clean); ttsInput.Flush(); }
    }

    public void Stop()
    {
        // The script cancels current and queued speech on this exact word and keeps reading, so
        // later Speak calls still work.
        if (ttsInput != null) { ttsInput.WriteLine("STOP_IMMEDIATELY"); ttsInput.Flush(); }
    }

    void OnDestroy()
    {
        // The write is wrapped because the process may already have exited; ending the script loop
        // first gives it a chance to stop before the Kill fallback.
        if (ttsInput != null) { try { ttsInput.WriteLine("EXIT_TTS"); } catch { } ttsInput.Close(); }
        if (ttsProcess != null && !ttsProcess.HasExited) ttsProcess.Kill();
    }
}
