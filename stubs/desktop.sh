#!/bin/sh
# Stand-in for the Windows desktop that Multi Monitor Mouse runs on: an X server with two
# monitors side by side (800x600 at 0,0 and 640x480 at 800,0: Xorg's dummy driver under
# Xinerama), a window manager (openbox), a notification area (trayer, at the bottom left
# of monitor 1) and the HKCU\Software\Microsoft\Windows\CurrentVersion\Run key in Mono's registry.
# Usage: stubs/desktop.sh COMMAND [ARGS...]
# Runs COMMAND inside that desktop with DISPLAY set, then stops what it started.
n=10
while [ -e /tmp/.X$n-lock ] || [ -e /tmp/.X11-unix/X$n ]; do n=$((n + 1)); done
dir=$(mktemp -d)
cat > "$dir/xorg.conf" <<CONF
Section "ServerFlags"
	Option "Xinerama" "on"
	Option "AutoAddDevices" "false"
EndSection
Section "Device"
	Identifier "D0"
	Driver "dummy"
EndSection
Section "Device"
	Identifier "D1"
	Driver "dummy"
EndSection
Section "Screen"
	Identifier "S0"
	Device "D0"
	SubSection "Display"
		Virtual 800 600
	EndSubSection
EndSection
Section "Screen"
	Identifier "S1"
	Device "D1"
	SubSection "Display"
		Virtual 640 480
	EndSubSection
EndSection
Section "ServerLayout"
	Identifier "L"
	Screen 0 "S0"
	Screen 1 "S1" RightOf "S0"
EndSection
CONF
Xorg :$n -noreset -config "$dir/xorg.conf" -logfile "$dir/xorg.log" >/dev/null 2>&1 &
xorg=$!
export DISPLAY=:$n
until xdpyinfo >/dev/null 2>&1; do sleep 0.2; done
# Windows shows a window that a program asks for; openbox would iconify again each time
# the forms that were created minimized (Mono leaves their initial state iconic).
sed 's|</applications>|<application class="*"><iconic>no</iconic></application>&|' /etc/xdg/openbox/rc.xml > "$dir/rc.xml"
openbox --config-file "$dir/rc.xml" >/dev/null 2>&1 &
wm=$!
mkdir -p "$HOME/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run"
trayer --edge bottom --align left --widthtype pixel --width 120 --height 24 >/dev/null 2>&1 &
tray=$!
until xdotool search --class trayer >/dev/null 2>&1; do sleep 0.2; done
echo "desktop on DISPLAY=$DISPLAY" >&2
"$@"
status=$?
kill $tray $wm $xorg
wait
rm -rf "$dir"
exit $status
