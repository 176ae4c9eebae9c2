#!/bin/bash
# Stand-in for the HP SAN's SSH endpoint: installs, configures and starts Debian's openssh-server on 127.0.0.1:16022
# for the user "cliq" (password "cliq"), whose forced command is the CLIQ stand-in (FakeCliq.exe under mono).
# The array's state is kept in /var/lib/fakecliq/san.xml (first copied from san.xml here). Safe to run again.
set -euo pipefail
cd "$(dirname "$0")"
CONF=/etc/fakecliq
STATE=/var/lib/fakecliq
[ -x /usr/sbin/sshd ] || { apt-get update; DEBIAN_FRONTEND=noninteractive apt-get install -y openssh-server; }
id cliq >/dev/null 2>&1 || useradd -m -s /bin/sh cliq
echo 'cliq:cliq' | chpasswd
dotnet build -nologo -v q FakeCliq.csproj
mkdir -p "$CONF" "$STATE" /opt/fakecliq /run/sshd
cp bin/Debug/net48/FakeCliq.exe /opt/fakecliq/
[ -f "$STATE/san.xml" ] || cp san.xml "$STATE/san.xml"
rm -f "$STATE/san.xml.lock"
chown -R cliq "$STATE"
[ -f "$CONF/ssh_host_ed25519_key" ] || ssh-keygen -q -t ed25519 -N '' -f "$CONF/ssh_host_ed25519_key"
cat > "$CONF/sshd_config" <<CONFIG
ListenAddress 127.0.0.1:16022
HostKey $CONF/ssh_host_ed25519_key
PidFile /run/fakecliq-sshd.pid
AllowUsers cliq
PasswordAuthentication yes
KbdInteractiveAuthentication no
PubkeyAuthentication no
UsePAM no
PrintMotd no
PrintLastLog no
X11Forwarding no
AllowTcpForwarding no
ForceCommand /usr/bin/mono /opt/fakecliq/FakeCliq.exe $STATE/san.xml
CONFIG
/usr/sbin/sshd -t -f "$CONF/sshd_config"
if [ -f /run/fakecliq-sshd.pid ] && kill -0 "$(cat /run/fakecliq-sshd.pid)" 2>/dev/null; then
    kill -HUP "$(cat /run/fakecliq-sshd.pid)"
else
    /usr/sbin/sshd -f "$CONF/sshd_config"
fi
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/16022) 2>/dev/null && exit 0; sleep 0.2; done
echo "CLIQ stand-in did not start" >&2; exit 1
