#!/usr/bin/env bash
# Installs what is missing, builds, starts the site (start.sh) on a new database and tests it over HTTP.
set -u
cd "$(dirname "$0")"
dpkg -s mono-complete mono-fastcgi-server4 nginx curl >/dev/null 2>&1 ||
  { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mono-fastcgi-server4 nginx curl; } || exit 1
db=$(mktemp -u /tmp/MideRoPermit.XXXXXX.db)
mkdir -p obj
MIDERO_DB=$db bash start.sh > obj/test-site.log 2>&1 & site=$!
trap 'kill $site; wait $site; rm -f "$db"' EXIT
B=http://127.0.0.1:8080
for _ in $(seq 600); do curl -sf -o /dev/null $B/ && break; kill -0 $site 2>/dev/null || break; sleep 1; done
passed=0 failed=0
# check NAME TEXT EXPECTED...: TEXT holds every EXPECTED string.
check() {
  local name=$1 text=$2; shift 2
  for want; do
    [[ $text == *"$want"* ]] || { failed=$((failed + 1)); echo "FAIL $name: no '$want' in: ${text:0:300}"; return; }
  done
  passed=$((passed + 1)); echo "ok $name"
}
post() { curl -s -m 60 --data-urlencode "$2" ${3:+--data-urlencode "$3"} ${4:+--data-urlencode "$4"} "$B$1"; }
close='parent.$("#dialog").dialog("close")'
# Connections from the site to the database: remote port 1433 (0599), established (01).
conns() { grep -c ':0599 01 ' /proc/net/tcp; }

check "home links to both pages" "$(curl -s -m 120 $B/)" 'href="/Action"' 'href="/Role"'
check "action page has its grid and dialog" "$(curl -s $B/Action)" "url:'/Action/LoadActionData'" 'id="dialog"'
check "role page has its grid and dialog" "$(curl -s $B/Role)" "url:'/Role/LoadRoleData'" 'id="dialog"'
check "grids are empty on a new database" "$(post /Action/LoadActionData x=)$(post /Role/LoadRoleData x=)" \
  '{"total":0,"rows":[]}{"total":0,"rows":[]}'
check "adding an action closes the dialog" "$(post /Action/AddAction AName=查看 AValue=view)" "$close"
post /Action/AddAction AName=编辑 AValue=edit > /dev/null
check "actions come back highest AId first, text intact" "$(post /Action/LoadActionData x=)" \
  '{"total":2,"rows":[{"AId":2,"AName":"编辑","AValue":"edit"},{"AId":1,"AName":"查看","AValue":"view"}]}'
check "concurrent requests all get their answer" \
  "$(seq 40 | xargs -P 8 -I{} curl -s -m 60 -d x= $B/Action/LoadActionData | grep -o '"total":2' | wc -l)" 40
before=$(conns)
check "an empty AName is refused" "$(post /Action/AddAction AName= AValue=x)" \
  "添加失败:" "expects the parameter '@AName', which was not supplied"
for _ in $(seq 50); do post /Action/AddAction AName= AValue=x > /dev/null; done
check "refused adds leave no database connection open" "$(( $(conns) <= before ))" 1
check "DelAction answers its id" "$(curl -s $B/Action/DelAction/12)" "12"
check "adding a role closes the dialog" "$(post /Role/AddRole RName=管理员)" "$close"
check "roles list the new role" "$(post /Role/LoadRoleData x=)" '{"total":1,"rows":[{"RId":1,"RName":"管理员"}]}'
check "a new role's permit form lists every action unticked" "$(curl -s $B/Role/PermitRole/1)" \
  '<input type="hidden" name="RId" value="1" />' 'name="aid" value="2" />编辑' 'name="aid" value="1" />查看'
check "permitting actions closes the dialog" "$(post /Role/PermitRoleAction RId=1 aid=1 aid=2)" "$close"
post /Role/PermitRoleAction RId=1 aid=2 > /dev/null
check "permitting replaces the role's set" "$(curl -s $B/Role/PermitRole/1)" \
  'name="aid" value="2" checked="checked" />编辑' 'name="aid" value="1" />查看'
check "permitting nothing is refused" "$(post /Role/PermitRoleAction RId=1)" "添加失败:"
check "a refused permit keeps the role's set" "$(curl -s $B/Role/PermitRole/1)" 'name="aid" value="2" checked="checked" />编辑'
echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
