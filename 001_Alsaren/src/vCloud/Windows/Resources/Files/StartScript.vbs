' Restarts the client: AppRestartHelper fills in the program's path and name. It waits (at most
' half a minute) until the ending process has gone, then starts the program again.
Set shell = CreateObject("WScript.Shell")
Set wmi = GetObject("winmgmts:\\.\root\cimv2")
For i = 1 To 60
    Set running = wmi.ExecQuery("select * from Win32_Process where Name = '{1}'")
    If running.Count = 0 Then Exit For
    WScript.Sleep 500
Next
shell.Run """{0}"""
